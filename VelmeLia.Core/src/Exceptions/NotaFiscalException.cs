/*
 * NotaFiscal error, whose message constructor sets Message and DisplayMessage alike.
 */
namespace VelmeLia.Core.Exceptions
{
    public class NotaFiscalException : BaseException
    {
        public NotaFiscalException() { }

        public NotaFiscalException(string message) : base(message) { }
    }
}
