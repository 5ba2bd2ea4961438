/*
 * Base application exception that keeps a user-facing DisplayMessage apart from the technical
 * Message. The one-argument constructor uses the same text for both, and the parameterless one
 * leaves DisplayMessage null.
 */
using System;

namespace VelmeLia.Core.Exceptions
{
    public class BaseException : Exception
    {
        public string DisplayMessage { get; set; }

        public BaseException()
        {

        }

        public BaseException(string message) : base(message)
        {
            DisplayMessage = message;
        }

        public BaseException(string message, string userDisplayMessage) : base(message)
        {
            DisplayMessage = userDisplayMessage;
        }
    }
}
