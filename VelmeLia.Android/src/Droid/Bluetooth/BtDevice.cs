/*
 * Wraps an Android BluetoothDevice behind the shared IDevice abstraction. The name and MAC are
 * captured once at construction. The native device is exposed as a plain object so shared code
 * stays platform-neutral.
 */
using Android.Bluetooth;
using Java.Net;
using Device = VelmeLia.Abstract.Bluetooth.IDevice;

namespace VelmeLia.Droid.Bluetooth
{
    public class BtDevice : Device
    {
        private string _name;
        private string _mac;
        private object _nativeDevice;

        public BtDevice(string name, string mac, BluetoothDevice nativeDevice)
        {
            _name = name;
            _mac = mac;
            _nativeDevice = nativeDevice;
        }

        public object NativeDevice => _nativeDevice;

        public string Name => _name;

        public string Mac => _mac;

        /// <summary>
        /// The cast cannot fail because the constructor only accepts a BluetoothDevice. The result
        /// is whatever CreateBond reports for starting the bond.
        /// </summary>
        public bool PairedDevice() => ((BluetoothDevice) _nativeDevice).CreateBond();
    }
}
