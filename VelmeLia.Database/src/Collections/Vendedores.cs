/*
 * Seller record, referenced by Pedidos.Vendedor and listed in Clientes.Vendedores. It uses the
 * same JSON keys as Usuario, plus a phone number, and Ativo is a string that callers compare as
 * text.
 */
using LiteDB;
using Newtonsoft.Json;

namespace VelmeLia.Database.Collections
{
    public class Vendedores
    {
        [JsonProperty(PropertyName = "iCodigo")]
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
        /// <summary>
        /// Mapped from nUltPedMob. The value is an integer taken as received.
        /// </summary>
        [JsonProperty(PropertyName = "nUltPedMob")]
        public int IdMaxVendedor { get; set; }
        [JsonProperty(PropertyName="sCelular")]
        public string Celular { get; set; }
    }
}
