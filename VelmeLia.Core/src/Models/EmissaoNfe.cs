/*
 * Company, order and seller ids serialized as the JSON keys "iFilial", "iOrcamento" and
 * "iVendedor".
 */
using Newtonsoft.Json;

namespace VelmeLia.Core.Models
{
    public class EmissaoNfe
    {
        [JsonProperty("iFilial")]
        public int Empresa_Id { get; set; }

        [JsonProperty("iOrcamento")]
        public int Pedido_Id { get; set; }

        [JsonProperty("iVendedor")]
        public int Vendedor_Id { get; set; }
    }
}
