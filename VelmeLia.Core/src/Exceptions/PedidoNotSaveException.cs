/*
 * Internal exception whose single constructor passes its text to both Message and DisplayMessage.
 */
namespace VelmeLia.Core.Exceptions
{
    class PedidoNotSaveException : BaseException
    {
        public PedidoNotSaveException(string displayMessage) : base(displayMessage) { }
    }
}
