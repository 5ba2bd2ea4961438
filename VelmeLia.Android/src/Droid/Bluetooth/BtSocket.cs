/*
 * Adapts an Android BluetoothSocket to the shared ISocket interface. Connect, WriteByte and Flush
 * return the platform's async tasks, so callers await Connect before writing and flushing.
 * CloseStream closes only the output stream, while Close closes the whole socket.
 */
using Android.Bluetooth;
using VelmeLia.Abstract.Bluetooth;
using System.Threading.Tasks;

namespace VelmeLia.Droid.Bluetooth
{
    public class BtSocket : ISocket
    {
        private BluetoothSocket _bluetoothSocket;

        public bool IsConnected => _bluetoothSocket.IsConnected;

        public BtSocket(BluetoothSocket bluetoothSocket)
        {
            _bluetoothSocket = bluetoothSocket;
        }

        public void Close()
        {
            _bluetoothSocket.Close();
        }

        public Task Connect()
        {
            return _bluetoothSocket.ConnectAsync();
        }

        public Task WriteByte(byte[] bytes)
        {
            // Sends the whole array from offset zero. A null array throws at bytes.Length before
            // anything is written.
            return _bluetoothSocket.OutputStream.WriteAsync(bytes, 0, bytes.Length);
        }

        public void CloseStream() => 
            _bluetoothSocket.OutputStream.Close();

        public Task Flush()
        {
            return _bluetoothSocket.OutputStream.FlushAsync();
        }
    }
}
