/*
 * Turns one order line (Itens) into the JSON shape sent for items. It adds the surcharge to the
 * total, converts the discount into an amount, prefers a positive promotional unit price and maps
 * the chosen price table number to a letter code.
 */
using Newtonsoft.Json;
using VelmeLia.Database.Collections;

namespace VelmeLia.Database.Models
{
    public class ItensRequest
    {
        public ItensRequest()
        {
        }

        /// <summary>
        /// 1 gives "A", 2 gives "B" and 3 gives "C". Every other number, including 0 or negative
        /// values, falls through to "1".
        /// </summary>
        private string ConvertTabela(int tabela)
        {
            switch (tabela)
            {
                case 1:
                    return "A";
                case 2:
                    return "B";
                case 3:
                    return "C";
            }

            return "1";
        }

        public ItensRequest(Itens item)
        {
            var total = item.ValorTotal;
            var valorDesconto = 0.0;


            if (item.TipoAcrescimo == TipoValor.Porcentagem)
            {
                // A 5 percent surcharge on a ValorTotal of 200 gives 200 + 10 = 210.
                total = item.ValorTotal + (item.Acrescimo * item.ValorTotal) / 100;
            }
            else
            {
                // se for valor, é um valor fixo
                total = item.ValorTotal + item.Acrescimo;
            }

            if (item.TipoDesconto == TipoValor.Porcentagem)
            {
                // Percent discount as an amount: 10 percent of 200 gives 20.
                valorDesconto = (item.Desconto * item.ValorTotal) / 100;
            }
            else
            {
                // se for valor, é um valor fixo
                valorDesconto = item.Desconto;
            }

            // item.Produto must be set, or this line throws a NullReferenceException.
            Codigo = item.Produto.Id;
            Qtd = item.Quantidade;
            // The promotional price is used only when it is above zero; a promotional price of 0
            // or less falls back to the regular unit price.
            VlrUnitario = item.UnitarioPromo > 0 ? item.UnitarioPromo : item.ValorUnitario;
            // For a fixed-amount discount the percent is sent as 0, and the amount goes only in
            // VlrDesconto.
            PercDesconto = item.TipoDesconto == TipoValor.Porcentagem ? item.Desconto : 0; // Envia percentual de desconto
            VlrDesconto =  valorDesconto;
            // Copied from the item as is rather than recomputed from the surcharged total and the
            // discount amount above.
            VlrLiquido = item.ValorLiquido;
            VlrTotal = total;
            VlrProduto = item.ValorOriginal;
            Tabela = ConvertTabela(item.TabelaEscolhida);
            IdPromocao = item.IdPromocao;
        }

        [JsonProperty("iCodigo")] public int Codigo { get; set; }

        /// <summary>
        /// Not assigned by the constructor, so it serializes as 0 unless set afterwards.
        /// </summary>
        [JsonProperty("iItem")] public int Item { get; set; }

        [JsonProperty("nQtd")] public double Qtd { get; set; }

        [JsonProperty("nVlrUnitario")] public double VlrUnitario { get; set; }

        [JsonProperty("nPercDesconto")] public double PercDesconto { get; set; }

        [JsonProperty("nVlrDesconto")] public double VlrDesconto { get; set; }

        [JsonProperty("nVlrTotal")] public double VlrTotal { get; set; }

        [JsonProperty("nVlrLiquido")] public double VlrLiquido { get; set; }

        [JsonProperty("nVlrProduto")] public double VlrProduto { get; set; }
        
        [JsonProperty("sTabela")] public string Tabela { get; set; }
        [JsonProperty("iIdPromocao")] public int IdPromocao { get; set; }
    }
}
