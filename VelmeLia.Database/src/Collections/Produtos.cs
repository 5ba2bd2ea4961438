using System.Collections.Generic;
using LiteDB;
using Newtonsoft.Json;

namespace VelmeLia.Database.Collections
{
    /// <summary>
    /// Product with general stock and prices plus per-branch entries in Precos.
    /// </summary>
    public class Produtos
    {
        [JsonProperty(PropertyName = "iCodigo")]
        public int Id { get; set; }

        [JsonProperty(PropertyName = "sDescricao")]
        public string Descricao { get; set; } = string.Empty;

        [JsonProperty(PropertyName = "sUnidade")]
        public string Unidade { get; set; } = string.Empty;

        [JsonProperty(PropertyName = "sCodigoEan")]
        public string CodigoEan { get; set; } = string.Empty;

        [JsonProperty(PropertyName = "sImagem")]
        public string Foto { get; set; } = string.Empty;

        [JsonProperty(PropertyName = "nSaldo")]
        public double Saldo { get; set; }

        [JsonProperty(PropertyName = "nPreco")]
        public double Preco { get; set; }
        [JsonProperty(PropertyName = "nTabA")]
        public double TabelaA { get; set; }
        [JsonProperty(PropertyName = "nTabB")]
        public double TabelaB { get; set; }
        [JsonProperty(PropertyName = "nTabC")]
        public double TabelaC { get; set; }

        [JsonProperty(PropertyName = "nQtdCaixa")]
        public double QtdCaixa { get; set; }

        [JsonProperty(PropertyName = "bAtivo")]
        public bool IsAtivo { get; set; }

        /// <summary>
        /// May be null when the payload omits vtPrecos; the branch lookups below then find no entry.
        /// </summary>
        [JsonProperty(PropertyName = "vtPrecos")]
        public List<Precos> Precos { get; set; }

        /// <summary>
        /// Branch mode takes the first Precos entry with this branch id; with no match the branch
        /// holds no stock, 0.
        /// </summary>
        public double GetSaldo(bool isSaldoGeral, int filialId)
            => isSaldoGeral ? Saldo : Precos?.Find(p => p.Empresa.Id == filialId)?.Saldo ?? 0;

        /// <summary>
        /// Same selection as GetSaldo: general mode writes Saldo, otherwise the first matching
        /// branch entry. A branch with no entry has no stock to write, and nothing is written.
        /// </summary>
        public void SetSaldo(bool isSaldoGeral, int filialId, double newSaldo)
        {
            if (isSaldoGeral)
                Saldo = newSaldo;
            else if (Precos?.Find(p => p.Empresa.Id == filialId) is Precos preco)
                preco.Saldo = newSaldo;
        }
    }
}
