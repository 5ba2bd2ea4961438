// Stand-in for Mono.Android (the Android host): the phone is not on this machine, so these
// classes let the project's code run on the desktop. Not the real Android API.
namespace Android.OS
{
    public class Bundle
    {
    }
}

namespace Android.Content
{
    public class Context
    {
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }
}

namespace Android.App
{
    public class Activity : Android.Content.Context
    {
    }
}
