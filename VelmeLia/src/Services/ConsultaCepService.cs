/*
 * Looks up a Brazilian postal code (CEP) through the configured CEP service. Get puts the key and
 * secret in the URL's query string and checks that the device has internet access. Only then does
 * it hand the URL to the injected Core.Services.HttpService; without access it throws instead of
 * sending the request.
 */
using VelmeLia.Core.Models;
using VelmeLia.Core.Services;
using VelmeLia.Exceptions;
using VelmeLia.Models;
using Xamarin.Essentials;
using System.Net;
using System.Threading.Tasks;

namespace VelmeLia.Services
{
    public class ConsultaCepService
    {
        private Core.Services.HttpService _httpService;

        private const string APP_KEY = "YOUR_APP_KEY";
        private const string APP_SECRET = "YOUR_APP_SECRET";

        public ConsultaCepService(Core.Services.HttpService httpService)
        {
            _httpService = httpService;
        }

        public async Task<CepResult> Get(string cep)
        {
            var urlWithAuthentication = $"{Config.CepServiceUrl}/{cep}/?app_key={APP_KEY}&app_secret={APP_SECRET}";

            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                var options = new HttpRequestOptions
                {
                    Url = urlWithAuthentication
                };

                return await _httpService.Get<CepResult>(options);
            }
            else
            {
                // The exception carries the full URL and the name of the operation.
                throw new SemConexaoExceptions(urlWithAuthentication, "Busca de CEP");
            }
        }
    }
}
