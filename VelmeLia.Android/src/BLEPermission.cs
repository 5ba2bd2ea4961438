/*
 * A Xamarin.Essentials permission that requests the Android Bluetooth scan and connect permissions
 * together at runtime; MainActivity requests it through Permissions.RequestAsync after loading the
 * app.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;

public class BLEPermission : Permissions.BasePlatformPermission
{

    public override (string androidPermission, bool isRuntime)[] RequiredPermissions
    {
        get
        {
            var permissions = new List<(string androidPermission, bool isRuntime)>();

            permissions.Add((Android.Manifest.Permission.BluetoothScan, true));
            permissions.Add((Android.Manifest.Permission.BluetoothConnect, true));

            return permissions.ToArray();
        }
    }

}
