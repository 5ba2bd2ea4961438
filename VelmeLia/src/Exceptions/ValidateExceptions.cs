/*
 * Validation exception whose text lives in ErrorMessage, while the inherited Message keeps the
 * framework default.
 */
using System;

namespace VelmeLia.Exceptions
{
    public class ValidateExceptions : Exception
    {
        public string ErrorMessage { get; set; }

        public ValidateExceptions(string errorMessage)
        {
            ErrorMessage = errorMessage;
        }
    }
}
