/*
 * Listens for Android Bluetooth broadcasts. When a scan finds a device, it reads the device from
 * the intent, wraps it in a BtDevice with its name and address, and publishes it through the
 * Xamarin.Forms MessagingCenter.
 */
using Android.Bluetooth;
using Android.Content;
using System;

namespace VelmeLia.Droid.Bluetooth
{
    [BroadcastReceiver(Exported = false, Enabled = true)]
    public class BluetoothReceiver : BroadcastReceiver
    {
        public Action<Abstract.Bluetooth.IDevice> DeviceDiscovered { get; set; }

        public override void OnReceive(Context context, Intent intent)
        {
            var action = intent.Action;

            BluetoothDevice device = null;
            switch(action)
            {
                case BluetoothDevice.ActionAclDisconnected:
                    device = (BluetoothDevice) intent.GetParcelableExtra(BluetoothDevice.ExtraDevice);
                    break;
                case BluetoothDevice.ActionFound:
                    device = (BluetoothDevice) intent.GetParcelableExtra(BluetoothDevice.ExtraDevice);
                    // Subscribers only receive this if they subscribe with sender type object,
                    // argument type IDevice and the exact key "BTDeviceFind".
                    Xamarin.Forms.MessagingCenter.Send<object, Abstract.Bluetooth.IDevice>(this, "BTDeviceFind", new BtDevice(device.Name, device.Address, device));
                    break;
            }
        }
    }
}
