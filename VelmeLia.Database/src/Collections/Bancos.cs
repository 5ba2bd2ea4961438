/*
 * Bank record read from JSON, mapping iBancoId to Id and sDescricao to Nome.
 */
using LiteDB;
using Newtonsoft.Json;

namespace VelmeLia.Database.Collections
{
    public class Bancos
    {
        [JsonProperty(PropertyName = "iBancoId")]
        public int Id { get; set; }
        [JsonProperty(PropertyName = "sDescricao")]
        public string Nome { get; set; }
    }
}
