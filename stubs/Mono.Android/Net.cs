// Stand-in for Mono.Android's Android.Net (Uri, ConnectivityManager, NetworkInfo) and
// Android.Provider (Settings, MediaStore): not the real Android. Connectivity is read from this
// machine's network interfaces.
using System.Linq;
using System.Net.NetworkInformation;

namespace Android.Net
{
    public class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        readonly string _text;

        Uri(string text)
        {
            _text = text;
        }

        public static Uri Parse(string uriString) => new Uri(uriString ?? throw new System.ArgumentNullException(nameof(uriString)));

        public override bool Equals(object obj) => obj is Uri other && other._text == _text;

        public override int GetHashCode() => _text.GetHashCode();

        public override string ToString() => _text;
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        /// <summary>
        /// The first interface of this machine that is up (loopback counts: the back office may run
        /// there), or null when none is.
        /// </summary>
        public NetworkInfo ActiveNetworkInfo
        {
            get
            {
                var up = NetworkInterface.GetAllNetworkInterfaces()
                    .OrderBy(n => n.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                    .FirstOrDefault(n => n.OperationalStatus == OperationalStatus.Up || n.NetworkInterfaceType == NetworkInterfaceType.Loopback);
                // TypeName is the interface's name and IsConnected is always true here, unlike
                // Android, where TypeName is a network type such as "WIFI" or "MOBILE" and
                // IsConnected reflects the network's actual state.
                return up == null ? null : new NetworkInfo(up.Name, true);
            }
        }
    }

    public class NetworkInfo : Java.Lang.Object
    {
        public NetworkInfo(string typeName, bool isConnected)
        {
            TypeName = typeName;
            IsConnected = isConnected;
        }

        public string TypeName { get; }

        public bool IsConnected { get; }
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionManageAppAllFilesAccessPermission = "android.settings.MANAGE_APP_ALL_FILES_ACCESS_PERMISSION";
        public const string ActionBluetoothSettings = "android.settings.BLUETOOTH_SETTINGS";
    }

    public static class MediaStore
    {
        public interface IMediaColumns
        {
            public const string DisplayName = "_display_name";
            public const string MimeType = "mime_type";
            public const string RelativePath = "relative_path";
        }

        public static class Files
        {
            public static Android.Net.Uri GetContentUri(string volumeName) => Android.Net.Uri.Parse("content://media/" + volumeName + "/file");
        }
    }
}
