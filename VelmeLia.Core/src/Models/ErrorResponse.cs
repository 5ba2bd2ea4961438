/*
 * Error payload with a code and a message; ErrorMessage travels as "errorDescription", and the
 * empty constructor lets Json.NET build the object before setting properties.
 */
using Newtonsoft.Json;

namespace VelmeLia.Core.Models
{
    public class ErrorResponse
    {
        public ErrorResponse() { }

        public ErrorResponse(string errorCode, string errorMessage)
        {
            ErrorCode = errorCode;
            ErrorMessage = errorMessage;
        }

        [JsonProperty("errorCode")]
        public string ErrorCode { get; set; }

        [JsonProperty("errorDescription")]
        public string ErrorMessage { get; set; } 
    }
}
