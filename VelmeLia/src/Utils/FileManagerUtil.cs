/*
 * Gives static access to the platform IFileManager, resolved through DependencyService when the
 * class is first used, and downloads files under the web service's imagensapp path.
 */
using VelmeLia.Core.Interfaces;
using VelmeLia.Core.Models;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace VelmeLia.Utils
{
    public static class FileManagerUtil
    {
        public static IFileManager FileManager = DependencyService.Get<IFileManager>();

        private static HttpClient _client = new HttpClient();
        public static async Task<byte[]> DownloadFile(string path)
        {
            try
            {
                return await _client.GetByteArrayAsync($"{Config.WebServiceUrl}/imagensapp/{path}");
            }
            catch (Exception)
            {
                // Any failure, such as a missing file or no network, returns null, so callers must
                // check for it.
                return null;
            }

        }
    }
}
