/*
 * Payment condition keyed by Id, holding a grace period, number of installments and interval as
 * integers. Ativo and PermiteApp stay as the raw strings received rather than being converted to
 * booleans.
 */
using Newtonsoft.Json;
using SQLite;

namespace VelmeLia.Database.Models
{
    public class FormaPagamento
    {
        [PrimaryKey]
        [JsonProperty("iCodigo")]
        public int Id { get; set; }

        [JsonProperty("iCarencia")]
        public int Carencia { get; set; }

        [JsonProperty("iQtdParc")]
        public int QtdParcelamento { get; set; }

        [JsonProperty("iIntervalo")]
        public int Intervalo { get; set; }


        [JsonProperty("sNome")]
        public string Nome { get; set; }

        [JsonProperty("sAtivo")]
        public string Ativo { get; set; }

        [JsonProperty("sPermiteApp")]
        public string PermiteApp { get; set; }
    }
}
