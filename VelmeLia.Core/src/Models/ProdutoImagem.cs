/*
 * Pairs a product id with an image string read from "iProdutoID" and "sImagem".
 */
using Newtonsoft.Json;

namespace VelmeLia.Core.Models
{
    public class ProdutoImagem
    {
        [JsonProperty("iProdutoID")]
        public int ProdutoId { get; set; }

        [JsonProperty("sImagem")]
        public string Imagem { get; set; }
    }
}
