/*
 * Bluetooth error, whose message constructor sets both Message and DisplayMessage.
 */
namespace VelmeLia.Core.Exceptions
{
    public class BluetoothException : BaseException
    {
        public BluetoothException() { }

        public BluetoothException(string message) : base(message) { }
    }
}
