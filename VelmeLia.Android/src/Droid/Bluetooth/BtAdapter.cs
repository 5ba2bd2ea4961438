/*
 * Wraps the phone's default Bluetooth adapter behind IAdapter. Paired devices are wrapped as
 * BtDevice objects that keep the native BluetoothDevice, and ConnectToDevice later casts that
 * object back to open an RFCOMM socket on the serial-port service. Scanning registers a broadcast
 * receiver for found devices before discovery starts. Stopping cancels discovery and unregisters
 * that receiver, and _receiver is the state the two calls share.
 */
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Java.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelmeLia.Abstract.Bluetooth;

namespace VelmeLia.Droid.Bluetooth
{
    /// <summary>
    /// The phone's Bluetooth adapter: paired devices, discovery through BluetoothReceiver and
    /// serial-port sockets to a device, such as the thermal printer.
    /// </summary>
    public class BtAdapter : IAdapter
    {
        /// <summary>
        /// Serial Port Profile, the service thermal printers listen on.
        /// </summary>
        private static readonly UUID SerialPortService = UUID.FromString("00001101-0000-1000-8000-00805F9B34FB");

        private readonly BluetoothAdapter _adapter = BluetoothAdapter.DefaultAdapter;
        private BluetoothReceiver _receiver;

        public event EventHandler<BtDeviceEventArgs> DeviceDisconnected;
        public event EventHandler<BtDeviceEventArgs> DeviceConnected;
        public event EventHandler<BtDeviceEventArgs> DeviceDiscovered;
        public event EventHandler ScanTimeoutElapsed;
        public event EventHandler<BtDeviceEventArgs> DeviceConnectionLost;

        public List<IDevice> GetDevicesPaired()
        {
            return _adapter.BondedDevices.Select(d => (IDevice)new BtDevice(d.Name, d.Address, d)).ToList();
        }

        public ISocket ConnectToDevice(IDevice device)
        {
            // NativeDevice must hold an Android BluetoothDevice, as the devices from
            // GetDevicesPaired do; any other object makes this cast throw InvalidCastException.
            var socket = ((BluetoothDevice)device.NativeDevice).CreateRfcommSocketToServiceRecord(SerialPortService);
            // The event is raised as soon as the socket object exists; creating an RFCOMM socket
            // does not connect it, so nothing is connected yet at this point.
            DeviceConnected?.Invoke(this, new BtDeviceEventArgs { Device = device });
            return new BtSocket(socket);
        }

        /// <summary>
        /// Found devices arrive through BluetoothReceiver, which sends them on MessagingCenter.
        /// </summary>
        public void StartScanningForDevices()
        {
            _receiver = new BluetoothReceiver();
            // The receiver is registered on the application context, the same context
            // StopScanningForDevices unregisters it from, and before discovery starts so that no
            // early result is missed.
            Application.Context.RegisterReceiver(_receiver, new IntentFilter(BluetoothDevice.ActionFound));
            _adapter.StartDiscovery();
        }

        public void StopScanningForDevices()
        {
            _adapter.CancelDiscovery();
            // With no receiver, as when Stop runs without a prior Start or runs a second time,
            // only discovery is cancelled.
            if (_receiver != null)
            {
                Application.Context.UnregisterReceiver(_receiver);
                _receiver = null;
            }
        }

        public Task OpenBluetoothSetting()
        {
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.StartActivity(new Intent(Android.Provider.Settings.ActionBluetoothSettings));
            return Task.CompletedTask;
        }
    }
}
