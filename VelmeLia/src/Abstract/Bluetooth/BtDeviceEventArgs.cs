using System;

namespace VelmeLia.Abstract.Bluetooth
{
    /// <summary>
    /// Classe de evento para eventos de bluetooth.
    /// </summary>
    public class BtDeviceEventArgs : EventArgs
    {
        /// <summary>
        /// Public field set by the raiser; handlers should expect it may be null for events without
        /// a device.
        /// </summary>
        public IDevice Device;

        /// <summary>
        /// Inicializa uma nova instância da classe <see cref="BtDeviceEventArgs"/>.
        /// </summary>
        public BtDeviceEventArgs()
            : base()
        {
        }
    }
}
