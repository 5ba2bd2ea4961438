/*
 * Declares a Bluetooth adapter contract: listing paired devices, scanning, connecting to a device
 * for a socket, opening system settings, and raising connection events.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelmeLia.Abstract.Bluetooth
{
    public interface IAdapter
    {
        List<IDevice> GetDevicesPaired();

        event EventHandler<BtDeviceEventArgs> DeviceDisconnected;
        event EventHandler<BtDeviceEventArgs> DeviceConnected;
        event EventHandler<BtDeviceEventArgs> DeviceDiscovered;
        /// <summary>
        /// The only event without a device payload, so it uses plain EventHandler.
        /// </summary>
        event EventHandler ScanTimeoutElapsed;
        event EventHandler<BtDeviceEventArgs> DeviceConnectionLost;

        ISocket ConnectToDevice(IDevice device);
        void StartScanningForDevices();
        void StopScanningForDevices();
        Task OpenBluetoothSetting();
    }
}
