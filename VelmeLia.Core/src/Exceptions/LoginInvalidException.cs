/*
 * Error for rejected credentials. The parameterless constructor sets only DisplayMessage, so
 * Message keeps the default Exception text.
 */
namespace VelmeLia.Core.Exceptions
{
    public class LoginInvalidException : BaseException
    {
        public LoginInvalidException()
        {
            DisplayMessage = "Usuário ou senha invalidos";
        }

        public LoginInvalidException(string message) : base(message)
        {
            
        }
    }
}
