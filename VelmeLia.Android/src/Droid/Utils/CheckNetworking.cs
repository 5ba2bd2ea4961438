/*
 * Reports Online only when Android's connectivity service has an active network that is connected,
 * and Offline otherwise, including when no active network exists.
 */
using Android.App;
using Android.Net;
using VelmeLia.Interfaces;

namespace VelmeLia.Droid.Utils
{
    public class CheckNetworking : ICheckNetworking
    {
        public NetworkingStatus GetStatus()
        {
            // "connectivity" is the system service name for ConnectivityManager.
            ConnectivityManager connectivityManager = (ConnectivityManager)Application.Context.GetSystemService("connectivity");
            NetworkInfo activeConnection = connectivityManager.ActiveNetworkInfo;
            return activeConnection != null && activeConnection.IsConnected
                        ? NetworkingStatus.Online
                        : NetworkingStatus.Offline;
        }
    }
}
