/*
 * Describes a Bluetooth device by name, MAC address, pairing check and underlying platform object.
 */
namespace VelmeLia.Abstract.Bluetooth
{
    public interface IDevice
    {
        string Name { get; }
        string Mac { get; }
        object NativeDevice { get; }
        bool PairedDevice();
    }
}
