using VelmeLia.Core.Exceptions;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace VelmeLia.Core.Helpers
{
    public static class FileHelper
    {
        /// <summary>
        /// Baixa o arquivo da URL informada
        /// </summary>
        /// <param name="url">URL do arquivo</param>
        /// <returns>Byte[] de arquivo baixado</returns>
        public static async Task<byte[]> DownloadFile(string url)
        {
            // A new HttpClient is created for every download, and released with its response.
            using var client = new HttpClient();
            using var response = await client.GetAsync(url);

            if (response.IsSuccessStatusCode)
            {
                // The whole body is buffered into memory before it is returned.
                return await response.Content.ReadAsByteArrayAsync();
            }

            // Any non-success status throws, so callers never receive an empty array for a failed
            // request.
            throw new BadHttpResponseException(response.StatusCode, response.ReasonPhrase);
        }

        public static bool SaveFile(byte[] fileData, string path)
        {
            // Overwrites any existing file; the return value only confirms the file exists
            // afterwards, not what it contains.
            File.WriteAllBytes(path, fileData);
            return File.Exists(path);
        }

        public static byte[] OpenFile(string path) => File.ReadAllBytes(path);
    }
}
