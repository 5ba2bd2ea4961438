/*
 * Receivable entry embedded in Clientes.Titulos. Valor is a float rather than a double, so it
 * keeps only about seven significant digits.
 */
using System;
using LiteDB;
using Newtonsoft.Json;

namespace VelmeLia.Database.Collections
{
    public class Titulos
    {
        [JsonProperty(PropertyName = "dEmissao")]
        public DateTime DataEmissao { get; set; }
        [JsonProperty(PropertyName = "dVencimento")]
        public DateTime DataVencimento { get; set; }
        [JsonProperty(PropertyName = "nValor")]
        public float Valor { get; set; }
        [JsonProperty(PropertyName = "sTitulo")]
        public string Titulo { get; set; }
    }
}
