/*
 * Two integer ids serialized under the JSON keys "iSistemaId" and "iAppId".
 */
using Newtonsoft.Json;

namespace VelmeLia.Core.Models
{
    public class DadosNovos
    {
        [JsonProperty("iSistemaId")]
        public int SistemaId { get; set; }

        [JsonProperty("iAppId")]
        public int AppId { get; set; }
    }
}
