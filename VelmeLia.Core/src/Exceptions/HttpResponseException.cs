/*
 * Exception for a failed HTTP request that keeps the request, method, status code, reason phrase
 * and response headers. It builds a technical Message from the status and request URI, and picks a
 * user-facing DisplayMessage from the status code alone. After construction Error is always set,
 * either to the ErrorResponse passed in or to one built from the numeric status. Uri reads
 * straight from RequestMessage rather than holding its own copy.
 */
using VelmeLia.Core.Models;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;

namespace VelmeLia.Core.Exceptions
{
    public class HttpResponseException : BaseException
    {
        public HttpStatusCode StatusCode { get; }

        public string ReasonPhrase { get; }

        public HttpResponseHeaders Headers { get; }

        public HttpMethod HttpMethod { get; }

        public Uri Uri => RequestMessage.RequestUri;

        public HttpRequestMessage RequestMessage { get; }

        public HttpContentHeaders ContentHeaders { get; private set; }

        public string Content { get; private set; }

        public bool HasContent => !string.IsNullOrWhiteSpace(Content);

        public ErrorResponse Error { get; set; }

        public HttpResponseException(HttpRequestMessage message, HttpMethod httpMethod, HttpStatusCode statusCode, string reasonPhrase, HttpResponseHeaders headers, ErrorResponse error = null)
            : base($"Erro na solicitação, ErroCode: {statusCode}, URI: {message.RequestUri}", CreateUserErrorMessage(statusCode))
        {
            RequestMessage = message;
            HttpMethod = httpMethod;
            StatusCode = statusCode;
            ReasonPhrase = reasonPhrase;
            Headers = headers;
            // With no error passed, the code is the numeric status, so HttpStatusCode.NotFound
            // gives "404", and the text is the same as the technical Message.
            Error = error == null ? new ErrorResponse(((int)statusCode).ToString(), $"Erro na solicitação, ErroCode: {statusCode}, URI: {message.RequestUri}") : error;
        }

        /// <summary>
        /// NotFound, BadGateway, ServiceUnavailable and GatewayTimeout each get their own retry or
        /// path hint. Any other status, such as 500 or 401, falls through to the generic
        /// connection-error text.
        /// </summary>
        private static string CreateUserErrorMessage(HttpStatusCode statusCode)
        {
            if (statusCode == HttpStatusCode.NotFound)
            {
                return "O caminho solicitado não foi encontrado, verifique se o caminho está correto, ou se o servidor está disponivel.";
            }
            else if (statusCode == HttpStatusCode.BadGateway)
            {
                return "O servidor retornou uma resposta inválida, por favor tente novamente mais tarde.";
            }
            else if (statusCode == HttpStatusCode.ServiceUnavailable)
            {
                return "O serviço está indisponível, por favor tente novamente mais tarde.";
            }
            else if (statusCode == HttpStatusCode.GatewayTimeout)
            {
                return "A conexão com o servidor expirou, por favor tente novamente";
            }
            else
            {
                return "Houve um erro de conexão, por favor tente novamente mais tarde";
            }
        }
    }

}
