/*
 * Keeps one Bluetooth socket to a paired device and writes raw bytes to it.
 */
using System;
using System.Threading.Tasks;
using VelmeLia.Abstract.Bluetooth;
using VelmeLia.Core.Exceptions;

namespace VelmeLia.Services
{
    public class PrinterService
    {
        private IDevice _device;
        private IAdapter _btAdapter;
        private ISocket _socket;

        public PrinterService(IAdapter btAdapter)
        {
            _btAdapter = btAdapter;
        }

        public void CloseStream()
        {
            _socket.CloseStream();
        }

        public void Close()
        {
        }

        public void SendData(byte[] data)
        {
            _socket.WriteByte(data);
        }

        /// <summary>
        /// Looks the device up among paired devices by Mac and opens the socket that CloseStream
        /// and SendData then use, so those fail until this has run. Any connection error is
        /// replaced by a BluetoothException with a message for the user. The result is the socket's
        /// IsConnected after Connect.
        /// </summary>
        public async Task<bool> ConnectToDevice(string address)
        {
            var device = _btAdapter.GetDevicesPaired().Find(d => d.Mac == address);

            if (device == null)
                throw new BluetoothException("Dispositivo não pareado");

            try
            {
                _socket = _btAdapter.ConnectToDevice(device);
                await _socket.Connect();
            }
            catch (Exception e)
            {
                Close();
                throw new BluetoothException("Não foi possivel estabelecer uma conexão com o dispositivo, por favor verifique se ele está habilitado para conexão");
            }

            return _socket.IsConnected;
        }
    }
}
