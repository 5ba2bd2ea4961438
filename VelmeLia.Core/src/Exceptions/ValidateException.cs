/*
 * Validation error that keeps its text only in ErrorMessage, so the base Message stays at its
 * default.
 */
using System;

namespace VelmeLia.Core.Exceptions
{
    public class ValidateException : Exception
    {
        public string ErrorMessage { get; set; }

        public ValidateException(string errorMessage)
        {
            ErrorMessage = errorMessage;
        }
    }
}
