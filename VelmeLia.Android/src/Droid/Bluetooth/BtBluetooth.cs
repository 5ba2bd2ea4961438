/*
 * Declares an empty BtBluetooth class that has only a parameterless constructor and holds no
 * state.
 */
namespace VelmeLia.Droid.Bluetooth
{
    public class BtBluetooth
    {
        public BtBluetooth()
        {
        }
    }
}
