/*
 * Order kept locally in SQLite and serialized as JSON. The customer, payment form, company and
 * item list are marked Ignore, so SQLite does not persist them. The order total and the discount
 * figure are computed on read from Itens. Setting Empresa also writes EmpresaId, which keeps the
 * stored company key in step with the object.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SQLite;

namespace VelmeLia.Database.Models
{
    public class NovoPedido
    {
        /// <summary>
        /// Backing field for Empresa, so that its setter can also update EmpresaId.
        /// </summary>
        private Empresa _empresa;


        public NovoPedido()
        {
            // Both constructors default the delivery date to the current local time, while
            // DataLancamento keeps DateTime's default value.
            DataEntrega = DateTime.Now;
        }

        public NovoPedido(int idVendedor)
        {
            IdVendedor = idVendedor;
            DataEntrega = DateTime.Now;
        }

        [JsonProperty("iEmpresa")]
        public int EmpresaId { get; set; }

        [PrimaryKey]
        [AutoIncrement]
        [JsonProperty("iPedido")]
        public int Id { get; set; }

        [JsonProperty("iCliente")]
        public int IdCliente { get; set; }

        [JsonProperty("iComanda")]
        public int Comanda { get; set; }

        [JsonProperty("iCondicao")]
        public int IdFormaPagamento { get; set; }

        [JsonProperty("dEmissao")]
        public DateTime DataLancamento { get; set; }

        [JsonProperty("dEntrega")]
        public DateTime DataEntrega { get; set; }

        [JsonProperty("sObservacoes")]
        public string Observacao { get; set; }

        [JsonIgnore]
        public double PrecoUnitario { get; set; }

        [Ignore]
        [JsonIgnore] public Cliente Cliente { get; set; }

        [Ignore]
        [JsonIgnore]
        public FormaPagamento FormaPagamento { get; set; }

        [JsonProperty("iVendedor")]
        public int IdVendedor { get; set; }

        /// <summary>
        /// Starts false and is both stored as a column and sent as bOK.
        /// </summary>
        [JsonProperty("bOK")]
        public bool IsSync { get; set; } = false;

        [Ignore]
        [JsonIgnore]
        public string SyncMsg => IsSync ? "Sincronizado" : "Não Sincronizado";

        /// <summary>
        /// Serialized as nVlrPedido but has no setter or column, so any incoming value cannot be
        /// assigned. For example, items of 10 and 15.5 give 25.5, and a null Itens gives 0.
        /// </summary>
        [Ignore] [JsonProperty("nVlrPedido")]
        public double Total
        {
            get
            {
                double total = 0;
                if (Itens == null)
                {
                    return 0;
                }

                foreach (ItemPedido item in Itens)
                {
                    total += item.ValorTotal;
                }

                return total;

            }
        }

        /// <summary>
        /// Averages the item discount amounts instead of summing them: two items with 4 and 6 give
        /// 10 / 2 = 5. An empty or null list returns 0 before the division, which avoids dividing
        /// by a count of zero.
        /// </summary>
        [JsonProperty("nDescPerconto")]
        public double Desconto
        {
            get
            {
                double total = 0;
                if (Itens == null || Itens.Count == 0)
                {
                    return 0;
                }

                foreach (ItemPedido item in Itens)
                {
                    total += item.ValorDesconto;
                }

                return total / Itens.Count;

            }
        }

        [Ignore]
        [JsonProperty("vtItens")]
        public IList<ItemPedido> Itens { get; set; }

        [Ignore] 
        [JsonIgnore]
        public Empresa Empresa
        {
            get => _empresa;
            // Reads value.Id, so assigning null throws a NullReferenceException and leaves
            // _empresa already set to null.
            set
            {
                _empresa = value;
                EmpresaId = value.Id;
            }
        }

        [Ignore]
        [JsonIgnore]
        public bool Sync { get; set; }

        [Ignore]
        [JsonIgnore]
        public bool CheckSync { get; set; }

        /// <summary>
        /// Stored locally but never read from or written to JSON.
        /// </summary>
        [JsonIgnore]
        public bool PedidoAtualizado { get; set; }

        /// <summary>
        /// These prefixed properties are skipped by SQLite but have no JsonIgnore, so Json.NET
        /// handles them under their own property names.
        /// </summary>
        [Ignore]
        public string sStatus { get; set; }
        [Ignore]
        public double nVlrProdutos { get; set; }
        [Ignore]
        public double nValorDesconto { get; set; }
        [Ignore]
        public string sCondicao { get; set; }
        [Ignore]
        public string sTabela { get; set; }
        [Ignore]
        public string sForma { get; set; }
        [Ignore]
        public double nPercentual { get; set; }
        [Ignore]
        public double nVlrAcrescimo { get; set; }
    }
}
