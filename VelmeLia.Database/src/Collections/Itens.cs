/*
 * Order line stored inside Pedidos.Itens, with the product kept as a LiteDB reference. It carries
 * percentage and amount forms of discount and addition, along with the TipoValor that says which
 * form applies. It has no JSON key mappings, so property names are used as is.
 */
using LiteDB;
using Newtonsoft.Json;

namespace VelmeLia.Database.Collections
{
    public class Itens
    {
        public int Id { get; set; }
        public int OrdemItem { get; set; }
        public double Quantidade { get; set; }
        public double ValorUnitario { get; set; }
        public double PercDesconto { get; set; }
        public TipoValor TipoDesconto { get; set; }
        public TipoValor TipoAcrescimo { get; set; }
        public double Desconto { get; set; }
        public double Acrescimo { get; set; }
        public double ValorDesconto { get; set; }
        public double PercAcrescimo { get; set; }
        public double ValorAcrescimo { get; set; }
        public double ValorTotal { get; set; }
        public double ValorLiquido { get; set; }
        public double ValorOriginal { get; set; }
        public int IdPromocao { get; set; }
        public int TabelaEscolhida { get; set; }

        [JsonIgnore]
        public double DescontoPromo { get; set; }

        /// <summary>
        /// Returns the unit price less DescontoPromo percent. For example, ValorUnitario 50 with
        /// DescontoPromo 10 gives 50 − 5 = 45. When DescontoPromo is 0, it returns 0 rather than
        /// ValorUnitario.
        /// </summary>
        [JsonIgnore]
        public double UnitarioPromo => DescontoPromo != 0
            ? (ValorUnitario - ((ValorUnitario * DescontoPromo) / 100))
            : 0;

        /// <summary>
        /// With Produto null, both parts are empty and the text is " - ".
        /// </summary>
        [BsonIgnore]
        public string ProdutoNomeCompleto => $"{Produto?.Id} - {Produto?.Descricao}";

        /// <summary>
        /// Only the product reference is saved. The description and prices load when the query
        /// includes Produto.
        /// </summary>
        [BsonRef("Produtos")]
        public Produtos Produto { get; set; }
    }
}
