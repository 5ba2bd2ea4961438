/*
 * Credentials serialized as "sUsuario" and "sSenha"; the empty constructor serves deserialization
 * and object initializers.
 */
using Newtonsoft.Json;

namespace VelmeLia.Core.Models
{
    public class LoginRequest
    {
        public LoginRequest() { }

        public LoginRequest(string usuario, string senha)
        {
            Usuario = usuario;
            Senha = senha;
        }

        [JsonProperty("sUsuario")]
        public string Usuario { get; set; }

        [JsonProperty("sSenha")]
        public string Senha { get; set; }
    }
}
