/*
 * User record that shares the Vendedores JSON keys, without the phone number, and is stored in
 * SQLite. The SQLite PrimaryKey attribute makes Id the table key, so two users with the same
 * iCodigo cannot both be inserted.
 */
using Newtonsoft.Json;
using SQLite;

namespace VelmeLia.Database.Models
{
    public class Usuario
    {
        [PrimaryKey, JsonProperty(PropertyName = "iCodigo")]
        public int Id { get; set; }

        [JsonProperty(PropertyName = "sNome")]
        public string Nome { get; set; }

        [JsonProperty(PropertyName = "sAtivo")]
        public string Ativo { get; set; }

        [JsonProperty(PropertyName = "sLoginMobile")]
        public string Login { get; set; }

        [JsonProperty(PropertyName = "sSenhaMobile")]
        public string Senha { get; set; }

        [JsonProperty(PropertyName = "bMaster")]
        public bool IsMaster { get; set; }

        [JsonProperty(PropertyName = "nUltPedMob")]
        public int IdMaxVendedor { get; set; }
    }
}
