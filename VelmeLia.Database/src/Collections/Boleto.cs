/*
 * Holds one payment slip as Newtonsoft.Json reads it, with each property bound to a prefixed key:
 * s for strings, d for dates, i for integers and n for numbers. It has no logic. Values are kept
 * as received, and nothing checks that ValorCobrado agrees with ValorDoc, OutrasDeducoes, Multa
 * and Acrescimo. Pedidos keeps a list of these slips but leaves them out of its own JSON.
 */
using System;
using Newtonsoft.Json;

namespace VelmeLia.Database.Collections
{
    public class Boleto
    {
        [JsonProperty(PropertyName = "sLocalCob")]
        public string LocalCob { get; set; }

        /// <summary>
        /// If the payload has no dVencimento key, this keeps default(DateTime), which is
        /// DateTime.MinValue.
        /// </summary>
        [JsonProperty(PropertyName = "dVencimento")]
        public DateTime Vencimento { get; set; }

        [JsonProperty(PropertyName = "iNroBanco")]
        public int NumeroBanco { get; set; }

        [JsonProperty(PropertyName = "sAgenciaBeneficiario")]
        public string AgenciaBeneficiario { get; set; }

        [JsonProperty(PropertyName = "sNossoNro")]
        public string NossoNumero { get; set; }

        /// <summary>
        /// Amounts are doubles, so sums of these fields can carry binary rounding error, for
        /// example 0.1 + 0.2 gives 0.30000000000000004.
        /// </summary>
        [JsonProperty(PropertyName = "nVlrDoc")]
        public double ValorDoc { get; set; }

        [JsonProperty(PropertyName = "nOutrasDed")]
        public double OutrasDeducoes { get; set; }

        [JsonProperty(PropertyName = "nMulta")]
        public double Multa { get; set; }

        [JsonProperty(PropertyName = "nAcresci")]
        public double Acrescimo { get; set; }

        [JsonProperty(PropertyName = "nVlrCobrado")]
        public double ValorCobrado { get; set; }

        [JsonProperty(PropertyName = "sFraseMulta")]
        public string FraseMulta { get; set; }

        [JsonProperty(PropertyName = "sFraseJuros")]
        public string FraseJuros { get; set; }

        [JsonProperty(PropertyName = "sFrase3")]
        public string Frase3 { get; set; }

        [JsonProperty(PropertyName = "sFrase4")]
        public string Frase4 { get; set; }

        [JsonProperty(PropertyName = "sCarteira")]
        public string Carteira { get; set; }

        [JsonProperty(PropertyName = "sLinhaDigitavel")]
        public string LinhaDigitavel { get; set; }

        [JsonProperty(PropertyName = "sCodBarras")]
        public string CodigoBarras { get; set; }

        [JsonProperty(PropertyName = "sNroTitulo")]
        public string NumeroTitulo { get; set; }
    }
}
