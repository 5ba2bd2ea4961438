/*
 * Maps one city between a SQLite table keyed by Codigo and JSON that uses the prefixed field names
 * below.
 */
using Newtonsoft.Json;
using SQLite;

namespace VelmeLia.Database.Models
{
    public class Cidade
    {
        [PrimaryKey]
        [JsonProperty("iCodigo")]
        public int Codigo { get; set; }

        [JsonProperty("sCidade")]
        public string Nome { get; set; }

        [JsonProperty("iIbge")]
        public int Ibge { get; set; }
    }
}
