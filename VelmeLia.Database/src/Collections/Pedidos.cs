/*
 * Sales order stored in LiteDB. Its client, payment condition, seller and branch are held as
 * references to their own collections, while Itens is embedded. The order totals are computed from
 * the lines each time they are read. Invoice, slips and bank are kept locally but left out of
 * JSON. Which constructor is used decides which references exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LiteDB;
using Newtonsoft.Json;
using VelmeLia.Database.Models;

namespace VelmeLia.Database.Collections
{
    public class Pedidos
    {
        /// <summary>
        /// Creates every reference and the Itens list, so Total and the BsonRef fields can be used
        /// at once.
        /// </summary>
        public Pedidos()
        {
            DataEntrega = DateTime.Now;
            Cliente = new Clientes();
            FormaPagamento = new FormaPagamento();
            Vendedor = new Vendedores();
            Empresa = new Empresas();
            DataFaturado = DateTime.Now;
            Itens = new List<Itens>();
        }

        /// <summary>
        /// Sets only Vendedor and DataEntrega. Cliente, FormaPagamento, Empresa and Itens stay
        /// null, so Itens must be assigned before Total or TotalBruto is read, since Sum throws on
        /// a null list.
        /// </summary>
        public Pedidos(int idVendedor)
        {
            Vendedor = new Vendedores { Id = idVendedor };
            DataEntrega = DateTime.Now;
        }

        /// <summary>
        /// LiteDB will not generate this id, so every order needs an explicit Id before insert.
        /// </summary>
        [BsonId(false)]
        public int Id { get; set; }
        public DateTime DataLancamento { get; set; }
        public DateTime DataEntrega { get; set; }
        public DateTime DataFaturado { get; set; }
        public string Observacao { get; set; }
        public double PrecoUnitario { get; set; }
        public string Comanda { get; set; }
        public bool IsSync { get; set; }
        public bool PedidoAtualizado { get; set; }
        public int SystemId { get; set; }

        [BsonRef("Clientes")]
        public Clientes Cliente { get; set; }

        [BsonRef("FormaPagamento")]
        public FormaPagamento FormaPagamento { get; set; }

        /// <summary>
        /// Points to the collection named "Vendedor".
        /// </summary>
        [BsonRef("Vendedor")]
        public Vendedores Vendedor { get; set; }

        [BsonRef("Empresas")]
        public Empresas Empresa { get; set; }

        public List<Itens> Itens { get; set; }
        public string Bonificacao { get; set; }


        /// <summary>
        /// Adds ValorDesconto to the sum of line ValorLiquido. For example, lines of 30 and 20 with
        /// ValorDesconto 5 give 55, while TotalBruto gives 50.
        /// </summary>
        public double Total => Itens.Sum(i => i.ValorLiquido)+ValorDesconto;

        [JsonIgnore]
        public double TotalBruto => Itens.Sum(i => i.ValorLiquido);

        /// <summary>
        /// Kept locally with the order but never serialized to JSON. The same applies to Boleto and
        /// Banco below.
        /// </summary>
        [JsonIgnore]
        public NotaFiscal NotaFiscal { get; set; }

        [JsonIgnore]
        public List<Boleto> Boleto { get; set; }

        [JsonIgnore]
        public Bancos Banco { get; set; }

        /// <summary>
        /// Each TipoValor says whether the adjacent Acrescimo or Desconto is a percentage or an
        /// amount.
        /// </summary>
        public TipoValor TipoAcrescimo { get; set; }
        public double Acrescimo { get; set; }
        public TipoValor TipoDesconto { get; set; }
        public double Desconto { get; set; }
        public double ValorDesconto { get; set; }
        public KeyValue MeioPagamento { get; set; }
        public KeyValue Estabelecimento { get; set; }
        public KeyValue Opcao { get; set; }
        public KeyValue TipoOrcamento { get; set; }
    }
}
