// Stand-in for Microsoft.AppCenter.Crashes: there is no crash service here, so errors go to the
// log (standard error).
using System;

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception)
        {
            Console.Error.WriteLine($"[crashes] {exception}");
        }
    }
}
