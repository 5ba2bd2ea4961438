/*
 * Sends GET and POST requests with a per-call timeout and turns JSON responses into typed objects.
 * Both methods end in ConvertResponse, so a non-success status reaches callers as default(T), such
 * as null or zero, rather than as an exception.
 */
using VelmeLia.Core.Models;
using VelmeLia.Exceptions;
using VelmeLia.Utils;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace VelmeLia.Services
{
    public class HttpService
    {
        /// <summary>
        /// The client's own timeout is disabled so that the CancellationTokenSource in each call
        /// alone decides when a request is abandoned.
        /// </summary>
        HttpClient _client = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
        /// <summary>
        /// The default timeout is in minutes, so 0.5 gives 30 seconds.
        /// </summary>
        private const double Timeout = 0.5;

        public async Task<T> Get<T>(string url, double timeoutInMinutes = Timeout, bool isExtenalAccess = false)
        {
            HttpResponseMessage response;

            using (var cts = new CancellationTokenSource(TimeSpan.FromMinutes(timeoutInMinutes)))
            {
                // External URLs are used as given, while other URLs are paths appended to
                // Config.WebServiceUrl.
                if (isExtenalAccess)
                {
                    response = await _client.GetAsync(url, cts.Token);
                }
                else
                {
                    response = await _client.GetAsync($"{Config.WebServiceUrl}{url}", cts.Token);
                }
            }

            return ConvertResponse<T>(response);
        }

        public async Task<T> Post<T>(string url, object data, double timeoutInMinutes = Timeout)
        {
            // The body is serialized with Json.NET and sent as UTF-8 application/json.
            var dataString = JsonConvert.SerializeObject(data);
            var content = new StringContent(dataString, Encoding.UTF8, "application/json");

            HttpResponseMessage response;

            using (var cts = new CancellationTokenSource(TimeSpan.FromMinutes(timeoutInMinutes)))
            {
                response = await _client.PostAsync($"{Config.WebServiceUrl}{url}", content, cts.Token);
            }

            return ConvertResponse<T>(response);
        }

        private T ConvertResponse<T>(HttpResponseMessage response)
        {
            if (response.IsSuccessStatusCode)
            {
                // Reads the body as a string by blocking on the read task, then deserializes it to
                // T.
                return JsonConvert.DeserializeObject<T>(response?.Content?.ReadAsStringAsync()?.Result);
            }
            else
            {
                return default(T);
            }
        }
    }
}
