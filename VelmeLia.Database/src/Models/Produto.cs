/*
 * Product read from JSON together with its prices per branch. LoadPreco selects the entry for one
 * branch into PrecosFilial. That entry drives PrecoUnidade, while QuantidadeCaixa gives a box size
 * that is never zero.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace VelmeLia.Database.Models
{
    public class Produto
    {
        public Produto()
        {
            // Starts with an empty price entry, so before LoadPreco runs, PrecoUnidade works from
            // a sale price of 0 rather than null.
            PrecosFilial = new PrecoProdutos();
        }


        [JsonProperty("iCodigo")] public int Id { get; set; }
        [JsonProperty("nSaldo")] public double Saldo { get; set; }
        [JsonProperty("nPreco")] public double Preco { get; set; }
        [JsonProperty("nTabA")] public double TabelaA { get; set; }
        [JsonProperty("nTabB")] public double TabelaB { get; set; }
        [JsonProperty("nTabC")] public double TabelaC { get; set; }

        [JsonProperty("sDescricao")] public string Descricao { get; set; }

        [JsonProperty("sUnidade")] public string Unidade { get; set; }

        [JsonProperty("sCodigoEan")] public string CodigoEan { get; set; }

        [JsonProperty("sImagem")] public string Foto { get; set; }

        [JsonProperty("nQtdCaixa")] public double QtdCaixa { get; set; }

        [JsonProperty("bAtivo")] public bool IsAtivo { get; set; }

        /// <summary>
        /// Has no JSON attribute, so Json.NET uses the property name as its key.
        /// </summary>
        public bool ProdutoExist { get; set; }

        [JsonIgnore]
        public bool ProdutoComprado { get; set; }
        
        [JsonIgnore]
        public bool ProdutoCompradoMes { get; set; }

        /// <summary>
        /// A PrecoVenda of 24 with QtdCaixa of 12 gives 2. A QtdCaixa of 0 or less returns 0, and a
        /// null PrecosFilial counts as a price of 0.
        /// </summary>
        [JsonIgnore]
        public double PrecoUnidade
        {
            get
            {
                var puni = 0.0;
                if (PrecosFilial != null)
                {
                    puni = PrecosFilial.PrecoVenda;
                }

                if (QtdCaixa > 0)
                {
                    return puni / QtdCaixa;
                }

                return 0;
            }
        }

        [JsonIgnore]
        public double QuantidadeCaixa
        {
            get
            {
                if (QtdCaixa > 0)
                {
                    return QtdCaixa;
                }

                return 1;
            }
        }

        [JsonProperty("vtPrecos")]
        public List<PrecoProdutos> Precos { get; set; }

        [JsonIgnore]
        public PrecoProdutos PrecosFilial { get; set; }

        /// <summary>
        /// List.Find returns null when no entry has this branch, which leaves PrecosFilial null. A
        /// null Precos list throws here.
        /// </summary>
        public void LoadPreco(int filial)
        {
            PrecosFilial = Precos.Find(p => p.FilialId == filial);
        }
    }
}
