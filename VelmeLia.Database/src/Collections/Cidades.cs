/*
 * City record whose Id is the value that Clientes.IdCidade reads and writes through its Cidade
 * reference.
 */
using LiteDB;
using Newtonsoft.Json;

namespace VelmeLia.Database.Collections
{
    public class Cidades
    {
        [JsonProperty(PropertyName = "iCodigo")]
        public int Id { get; set; }
        [JsonProperty(PropertyName = "sCidade")]
        public string Nome { get; set; }
        [JsonProperty(PropertyName = "iIbge")]
        public int Ibge { get; set; }
    }
}
