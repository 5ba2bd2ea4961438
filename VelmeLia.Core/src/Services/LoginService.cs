/*
 * Logs a seller in, using the web service when there is internet and the locally stored sellers
 * otherwise. MakeLogin first looks for a local seller with matching login and password and Ativo
 * "S". Online, LoginWebService checks the credentials on the server and refreshes the local seller
 * data. A server match replaces the local match, and a server rejection deletes it. Any exception
 * from the web path is swallowed, so the local match stands. On success it sets
 * AuthService.Usuario and Empresa and may raise Config.LastIdPedido.
 */
using LiteDB;
using Newtonsoft.Json;
using VelmeLia.Core.Exceptions;
using VelmeLia.Core.Models;
using VelmeLia.Core.Models.Databases;
using VelmeLia.Database.Collections;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace VelmeLia.Core.Services
{
    public class LoginService
    {
        private VendedoresService _vendedoresService;
        private HttpService _httpService;
        public LoginService(VendedoresService vendedoresService, HttpService httpService)
        {
            _vendedoresService = vendedoresService;
            _httpService = httpService;
        }
        private async Task<Vendedor> LoginWebService(string login, string senha)
        {
            var httpOptions = new HttpRequestOptions()
            {
                Url = $"{Config.WebServiceUrl}VendasMobile.wso/FazerLogin/JSON/",
                Parameters = new LoginRequest(login, senha)
            };
            var usuario = await _httpService.Post<Vendedor>(httpOptions);
            // The local sellers are refreshed even when the server rejects the credentials.
            var res = await _vendedoresService.UpdateDataLocal();
            // An Id above zero means the server accepted. The credentials are set on the response,
            // but the method returns the matching record from the refreshed list, which is null if
            // that list has no such Id.
            if (usuario.Id > 0)
            {
                usuario.Login = login;
                usuario.Senha = senha;
                return res.Find(v => v.Id == usuario.Id);
            }
            return null;
        }
        public async Task MakeLogin(string login, string senha, Empresas empresa)
        {
            var vendedores = await _vendedoresService.Get(false);
            var usuario = vendedores.Where(u => u.Login == login && u.Senha == senha && u.Ativo == "S").FirstOrDefault();
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                try
                {
                    var usuarioWs = await LoginWebService(login, senha);
                    if (usuarioWs == null && usuario != null)
                    {
                        _vendedoresService.Delete(usuario);
                        usuario = null;
                    }
                    else if (usuarioWs != null)
                    {
                        if (usuario != null)
                        {
                            // The seller's local routes carry over to the server record before it
                            // is saved.
                            usuarioWs.Rotas = usuario.Rotas;
                        }
                        usuario = usuarioWs;
                        _vendedoresService.Save(usuarioWs);
                    }
                }
                catch (Exception)
                {

                }
            }
            // The user is assigned before the company check, so a missing company throws with
            // AuthService.Usuario already set.
            AuthService.Usuario = usuario ?? throw new LoginInvalidException();
            if (empresa is null || empresa.Id == 0)
            {
                throw new LoginInvalidException("Nenhuma filial foi selecionada.");
            }
            AuthService.Empresa = empresa;
            // Raises the last order id to the seller's maximum but never lowers it.
            if (Config.LastIdPedido < AuthService.Usuario.IdMaxVendedor)
            {
                Config.LastIdPedido = AuthService.Usuario.IdMaxVendedor;
            }
        }
    }
}
