using Newtonsoft.Json;

namespace VelmeLia.Core.Models
{
    /// <summary>
    /// Address found by a CEP lookup; property names map to the JSON keys of that response.
    /// </summary>
    public class CepResult
    {
        [JsonProperty("cep")]
        public string Cep { get; set; }

        [JsonProperty("endereco")]
        public string Endereco { get; set; }

        [JsonProperty("bairro")]
        public string Bairro { get; set; }

        [JsonProperty("cidade")]
        public string Cidade { get; set; }

        [JsonProperty("uf")]
        public string Uf { get; set; }

        [JsonProperty("ibge")]
        public string Ibge { get; set; }
    }
}
