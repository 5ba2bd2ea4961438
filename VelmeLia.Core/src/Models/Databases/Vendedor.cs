/*
 * Salesperson record filled from type-prefixed JSON keys such as "iCodigo" and "sNome". The
 * constructor starts Rotas as an empty list so routes can be added without a null check, although
 * deserialization or a setter can still replace it.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

namespace VelmeLia.Core.Models.Databases
{
    public class Vendedor
    {
        public Vendedor()
        {
            Rotas = new List<Rota>();
        }

        [JsonProperty("iCodigo")]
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

        [JsonProperty("sCelular")]
        public string Celular { set; get; }

        /// <summary>
        /// Has no JsonProperty, so Json.NET maps it by its own name "Rotas".
        /// </summary>
        public List<Rota> Rotas { get; set; }
    }
}
