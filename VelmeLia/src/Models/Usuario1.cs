/*
 * User record stored by sqlite-net with Id as its primary key. JsonProperty maps each property to
 * a JSON field name, for example iCodigo to Id and nUltPedMob to IdMaxVendedor. Ativo stays a
 * string.
 */
using Newtonsoft.Json;
using SQLite;

namespace VelmeLia.Models
{
    public class Usuario1
    {
        [JsonProperty("iCodigo"), PrimaryKey]
        public int Id { get; set; }
        [JsonProperty("sNome")]
        public string Nome { get; set; }
        [JsonProperty("sAtivo")]
        public string Ativo { get; set; }
        [JsonProperty("sLoginMobile")]
        public string Login { get; set; }
        [JsonProperty("sSenhaMobile")]
        public string Senha { get; set; }
        [JsonProperty("bMaster")]
        public bool IsMaster { get; set; }
        [JsonProperty("nUltPedMob")]
        public int IdMaxVendedor { get; set; }
    }
}
