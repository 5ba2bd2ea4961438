// Stand-in for Syncfusion.Licensing: not the real library. It holds no keys and accepts none,
// so the app always runs unlicensed; the controls still work and print a licence warning.
using System;

namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        static readonly object _sync = new object();

        /// <summary>
        /// Always false: no key is valid for this stand-in.
        /// </summary>
        public static bool IsLicensed { get; private set; }

        /// <summary>
        /// Refuses the key: the app is recorded as unlicensed and a warning is printed.
        /// </summary>
        public static void RegisterLicense(string licenseKey)
        {
            lock (_sync)
            {
                IsLicensed = false;
            }
            var reason = string.IsNullOrWhiteSpace(licenseKey) ? "no key was given" : "the key was not accepted";
            Console.Error.WriteLine("[Syncfusion] License: " + reason + "; the application runs unlicensed.");
        }

        /// <summary>
        /// Called by a control when it is used: prints the unlicensed warning.
        /// </summary>
        internal static void WarnIfUnlicensed(string control)
        {
            lock (_sync)
            {
                if (IsLicensed)
                {
                    return;
                }
            }
            Console.Error.WriteLine("[Syncfusion] " + control + " is used without a valid license (unlicensed mode).");
        }
    }
}
