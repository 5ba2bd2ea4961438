/*
 * Options for an HTTP call: a URL, a parameter object and a Timeout that defaults to 60.
 */
namespace VelmeLia.Core.Models
{
    public class HttpRequestOptions
    {
        public string Url { get; set; }
        public object Parameters { get; set; }
        public double Timeout { get; set; } = 60;
    }
}
