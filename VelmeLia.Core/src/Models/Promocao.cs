/*
 * Promotion models filled from JSON: Promocao holds the date window, a type code and lists of
 * store ids, customer ids, payment ids and PromocaoItem lines. Each PromocaoItem carries a
 * product's promotional price, discount and minimum quantity. IsAtivo is computed from the date
 * window and excluded from JSON, and PromocaoItemInfo is a plain holder filled by callers.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

namespace VelmeLia.Core.Models
{
    public class PromocaoItem
    {
        [JsonProperty("iProdutoId")]
        public int Id { get; set; }

        [JsonProperty("nPrecoPromo")]
        public double Preco { get; set; }

        [JsonProperty("nDescontoPromo")]
        public double Desconto { get; set; }

        /// <summary>
        /// Integer read from "nQtdMin", the minimum quantity for the item.
        /// </summary>
        [JsonProperty("nQtdMin")]
        public int Quantitdade { get; set; }
    }

    public class Promocao
    {
        #region Class PromocaoTipo

        /// <summary>
        /// Only "2" maps to Quantidade; null, empty or any other code falls to Normal.
        /// </summary>
        public static ePromocaoTipo ConvertPromocaoTipo(string tipo)
        {
            switch (tipo)
            {
                case "2": return ePromocaoTipo.Quantidade;
                default: return ePromocaoTipo.Normal;
            }
        }

        #endregion Class PromocaoTipo

        #region Propiedades

        [JsonProperty("dInicio")]
        public DateTime DataInicial { get; set; }

        [JsonProperty("dFinal")]
        public DateTime DataFinal { get; set; }

        [JsonProperty("iPromocaoId")]
        public int Id { get; set; }

        [JsonProperty("sDescricao")]
        public string Nome { get; set; }

        [JsonProperty("sTipo")]
        public string Tipo { get; set; }

        /// <summary>
        /// These lists stay null when their key is missing from the payload.
        /// </summary>
        [JsonProperty("tFiliais")]
        public IList<int> Filiais { get; set; }

        [JsonProperty("tClientes")]
        public IList<int> Clientes { get; set; }

        [JsonProperty("tItens")]
        public IList<PromocaoItem> Itens { get; set; }

        [JsonProperty("tPagamentos")]
        public IList<int> FormasPagamentos { get; set; }

        /// <summary>
        /// Excluded from JSON and recalculated against DateTime.Now on each read, with both ends
        /// inclusive and time of day counted: a DataFinal at 00:00 reads as inactive by 10:00 on
        /// that same day.
        /// </summary>
        [JsonIgnore]
        public bool IsAtivo 
        {
            get 
            { 
                var today = DateTime.Now;
                if (DataInicial <= today && DataFinal >= today)
                    return true;

                return false;
            }    
        }

        #endregion Propiedades
    }

    public class PromocaoItemInfo
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public double Preco { get; set; }
        public double Desconto { get; set; }
        public double PrecoPromocao { get; set; }
    }
}
