/*
 * Payment condition referenced from Pedidos.FormaPagamento through BsonRef. Ativo and PermiteApp
 * arrive as strings, not bools, so callers must compare their text.
 */
using LiteDB;
using Newtonsoft.Json;

namespace VelmeLia.Database.Collections
{
    public class FormaPagamento
    {
        [JsonProperty(PropertyName = "iCodigo")]
        public int Id { get; set; }
        /// <summary>
        /// Carencia, QtdParcelamento and Intervalo are plain integers taken as received, with no
        /// range check.
        /// </summary>
        [JsonProperty(PropertyName = "iCarencia")]
        public int Carencia { get; set; }
        [JsonProperty(PropertyName = "iQtdParc")]
        public int QtdParcelamento { get; set; }
        [JsonProperty(PropertyName = "iIntervalo")]
        public int Intervalo { get; set; }
        [JsonProperty(PropertyName = "sNome")]
        public string Nome { get; set; }
        [JsonProperty(PropertyName = "sAtivo")]
        public string Ativo { get; set; }
        [JsonProperty(PropertyName = "sPermiteApp")]
        public string PermiteApp { get; set; }
    }
}
