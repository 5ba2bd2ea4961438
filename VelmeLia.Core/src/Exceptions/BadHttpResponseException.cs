using System.Net;

namespace VelmeLia.Core.Exceptions
{
    /// <summary>
    /// An HTTP answer outside 2xx, or a request given up by timeout (RequestTimeout).
    /// </summary>
    public class BadHttpResponseException : BaseException
    {
        public HttpStatusCode StatusCode { get; }

        public BadHttpResponseException(HttpStatusCode statusCode) : this(statusCode, $"Erro na requisição: {(int)statusCode} {statusCode}")
        {
        }

        public BadHttpResponseException(HttpStatusCode statusCode, string message) : base(message)
        {
            StatusCode = statusCode;
        }
    }
}
