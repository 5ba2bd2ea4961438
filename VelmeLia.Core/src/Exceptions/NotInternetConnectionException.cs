/*
 * No-connectivity error that derives from Exception directly, so it has no DisplayMessage.
 */
using System;

namespace VelmeLia.Core.Exceptions
{
    public class NotInternetConnectionException : Exception
    {
        public NotInternetConnectionException() : base("Conexão com a internet não disponivel") { }

        public NotInternetConnectionException(string message) : base(message) { }
    }
}
