/*
 * Receivable title for a customer (issue date, due date, value), linked through IdCliente. Its
 * SQLite key is generated locally on insert. Because that key has no JsonProperty, Json.NET reads
 * and writes it under the name Id.
 */
using System;
using Newtonsoft.Json;
using SQLite;

namespace VelmeLia.Database.Models
{
    public class ClienteTitulo
    {
        [PrimaryKey]
        [AutoIncrement]
        public int Id { get; set; }

        [JsonProperty("iCliente")]
        public int IdCliente { get; set; }

        [JsonProperty("dEmissao")]
        public DateTime DataEmissao { get; set; }

        [JsonProperty("dVencimento")]
        public DateTime DataVencimento { get; set; }

        [JsonProperty("nValor")]
        public float Valor { get; set; }

        [JsonProperty("sTitulo")]
        public string Titulo { get; set; }
    }
}
