/*
 * Snapshot of a subset of a Produtos record's fields, taken when the object is built and not
 * updated if the product changes later.
 */
using System.Collections.Generic;

using VelmeLia.Database.Collections;

namespace VelmeLia.Core.Models
{
    public class ProdutoUpdate
    {
        /// <summary>
        /// Scalar and string fields are copied by value, but Precos copies only the list reference,
        /// so changes to that list through either object show in both; a null produto throws at the
        /// first line.
        /// </summary>
        public ProdutoUpdate(Produtos produto)
        {
            Id = produto.Id;
            Saldo = produto.Saldo;
            Preco = produto.Preco;
            TabelaA = produto.TabelaA;
            TabelaB = produto.TabelaB;
            TabelaC = produto.TabelaC;
            Descricao = produto.Descricao;
            Unidade = produto.Unidade;
            CodigoEan = produto.CodigoEan;
            QtdCaixa = produto.QtdCaixa;
            IsAtivo = produto.IsAtivo;
            Precos = produto.Precos;
        }

        public int Id { get; set; }
        public double Saldo { get; set; }
        public double Preco { get; set; }
        public double TabelaA { get; set; }
        public double TabelaB { get; set; }
        public double TabelaC { get; set; }
        public string Descricao { get; set; }
        public string Unidade { get; set; }
        public string CodigoEan { get; set; }
        public double QtdCaixa { get; set; }
        public bool IsAtivo { get; set; }
        public List<Precos> Precos { get; set; }
    }
}
