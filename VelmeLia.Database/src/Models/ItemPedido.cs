/*
 * Order line stored in SQLite. Its local auto-increment Id and the IdPedido link to its order are
 * both hidden from JSON. The line carries quantity, prices, discount and totals, and its product
 * is loaded on demand by LoadProduto.
 */
using System.Threading.Tasks;
using Newtonsoft.Json;
using SQLite;

namespace VelmeLia.Database.Models
{
    public class ItemPedido
    {
        [PrimaryKey]
        [AutoIncrement]
        [JsonIgnore]
        public int Id { get; set; }

        [JsonProperty("iCodigo")]
        public int IdProduto { get; set; }

        [JsonIgnore]
        public int IdPedido { get; set; }

        [JsonProperty("iItem")]
        public int OrdemItem { get; set; }

        [JsonProperty("nQtd")]
        public double Quantidade { get; set; }

        [JsonProperty("nVlrUnitario")]
        public double ValorUnitario { get; set; }

        [JsonProperty("nPercDesconto")]
        public double PercDesconto { get; set; }

        [JsonProperty("nVlrDesconto")]
        public double ValorDesconto { get; set; }

        /// <summary>
        /// The surcharge percent and amount are kept only in the local table and are never
        /// serialized.
        /// </summary>
        [JsonIgnore]
        public double PercAcrescimo { get; set; }

        [JsonIgnore]
        public double ValorAcrescimo { get; set; }

        [JsonProperty("nVlrTotal")]
        public double ValorTotal { get; set; }

        [JsonProperty("nVlrLiquido")]
        public double ValorLiquido { get; set; }

        [JsonProperty("nVlrProduto")]
        public double ValorOriginal { get; set; }

        /// <summary>
        /// Returns "Valor" whenever a discount amount is set, even if PercDesconto is also nonzero.
        /// Otherwise it returns "Porcentagem", which includes the case where both discount fields
        /// are zero.
        /// </summary>
        public string ModoDesconto()
        {
            if (ValorDesconto != 0)
            {
                return "Valor";
            }

            return "Porcentagem";
        }

        [Ignore]
        [JsonIgnore]
        public Produto Produto { get; set; }

        /// <summary>
        /// Looks up the product by IdProduto; when no row matches, Produto is left null.
        /// </summary>
        public async Task LoadProduto(SQLiteAsyncConnection db)
        {
            Produto = await db.FindAsync<Produto>(IdProduto);
        }
    }
}
