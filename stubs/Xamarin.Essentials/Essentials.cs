// Stand-in for Xamarin.Essentials: the served 1.8.1 package has no implementation off a phone
// (its members throw), so this host gets its own. Preferences live in a JSON file in the data
// folder ($VELMELIA_HOME, else ~/.velmelia); openers print the address they would open.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        public static string AppDataDirectory => Folder("");

        public static string CacheDirectory => Folder("cache");

        internal static string Folder(string name)
        {
            var home = Environment.GetEnvironmentVariable("VELMELIA_HOME");
            if (string.IsNullOrEmpty(home))
            {
                home = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".velmelia");
            }

            var path = Path.Combine(home, name);
            Directory.CreateDirectory(path);
            return path;
        }
    }

    public static class Preferences
    {
        private static readonly object _lock = new object();

        private static string FilePath => Path.Combine(FileSystem.AppDataDirectory, "preferences.json");

        private static string Read(string key)
        {
            lock (_lock)
            {
                return Load().TryGetValue(key, out var value) ? value : null;
            }
        }

        private static void Write(string key, string value)
        {
            lock (_lock)
            {
                var values = Load();
                values[key] = value;
                File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
            }
        }

        private static Dictionary<string, string> Load()
        {
            return File.Exists(FilePath)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                : new Dictionary<string, string>();
        }

        public static string Get(string key, string defaultValue) => Read(key) ?? defaultValue;

        public static bool Get(string key, bool defaultValue) => Read(key) is string v ? bool.Parse(v) : defaultValue;

        public static int Get(string key, int defaultValue) => Read(key) is string v ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;

        public static DateTime Get(string key, DateTime defaultValue) => Read(key) is string v ? DateTime.FromBinary(long.Parse(v, CultureInfo.InvariantCulture)) : defaultValue;

        public static void Set(string key, string value) => Write(key, value);

        public static void Set(string key, bool value) => Write(key, value.ToString());

        public static void Set(string key, int value) => Write(key, value.ToString(CultureInfo.InvariantCulture));

        public static void Set(string key, DateTime value) => Write(key, value.ToBinary().ToString(CultureInfo.InvariantCulture));
    }

    public enum NetworkAccess
    {
        Unknown,
        None,
        Local,
        ConstrainedInternet,
        Internet
    }

    public static class Connectivity
    {
        /// <summary>
        /// Internet while the host has a network interface up (loopback included, where the
        /// back-office stand-in answers), as a phone with signal.
        /// </summary>
        public static NetworkAccess NetworkAccess => NetworkInterface.GetAllNetworkInterfaces().Any(i => i.OperationalStatus == OperationalStatus.Up)
            ? NetworkAccess.Internet
            : NetworkAccess.None;
    }

    public static class MainThread
    {
        public static bool IsMainThread => Android.OS.Looper.MyLooper() == Android.OS.Looper.MainLooper;

        public static void BeginInvokeOnMainThread(Action action)
        {
            if (IsMainThread)
            {
                action();
            }
            else
            {
                new Android.OS.Handler(Android.OS.Looper.MainLooper).Post(action);
            }
        }
    }

    public static class VersionTracking
    {
        private static Version AppVersion => (Assembly.GetEntryAssembly() ?? typeof(VersionTracking).Assembly).GetName().Version;

        /// <summary>
        /// Both values come from the entry assembly's version. On Android, Xamarin.Essentials reads
        /// the app package's version name and version code instead.
        /// </summary>
        public static string CurrentVersion => $"{AppVersion.Major}.{AppVersion.Minor}.{AppVersion.Build}";

        public static string CurrentBuild => AppVersion.Revision.ToString(CultureInfo.InvariantCulture);
    }

    public enum BrowserLaunchMode
    {
        SystemPreferred,
        External
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode)
        {
            Console.WriteLine($"[browser] {uri}");
            return Task.CompletedTask;
        }
    }

    public static class Launcher
    {
        public static Task OpenAsync(string uri)
        {
            Console.WriteLine($"[launcher] {uri}");
            return Task.CompletedTask;
        }
    }

    public class Placemark
    {
        public string CountryName { get; set; }
        public string Thoroughfare { get; set; }
        public string Locality { get; set; }
        public string PostalCode { get; set; }
    }

    public class MapLaunchOptions
    {
        public string Name { get; set; }
    }

    public static class Map
    {
        public static Task OpenAsync(Placemark placemark, MapLaunchOptions options)
        {
            Console.WriteLine($"[map] {options?.Name} {placemark.Thoroughfare}, {placemark.Locality}, {placemark.PostalCode}, {placemark.CountryName}");
            return Task.CompletedTask;
        }
    }

    public enum PermissionStatus
    {
        Unknown,
        Denied,
        Granted
    }

    public static class Permissions
    {
        public abstract class BasePermission
        {
            public abstract Task<PermissionStatus> RequestAsync();
        }

        /// <summary>
        /// The host grants what the manifest asks for, as a user tapping Allow.
        /// </summary>
        public class BasePlatformPermission : BasePermission
        {
            public virtual (string androidPermission, bool isRuntime)[] RequiredPermissions => new (string, bool)[0];

            public override Task<PermissionStatus> RequestAsync()
            {
                foreach (var (permission, _) in RequiredPermissions)
                {
                    Console.WriteLine($"[permission] {permission} granted");
                }

                return Task.FromResult(PermissionStatus.Granted);
            }
        }

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new()
        {
            return new TPermission().RequestAsync();
        }
    }

    public static class Platform
    {
        public static Android.App.Activity CurrentActivity { get; private set; }

        public static void Init(Android.App.Activity activity, Android.OS.Bundle bundle)
        {
            CurrentActivity = activity;
        }

        /// <summary>
        /// Requests are answered at once here, so there is nothing pending to complete.
        /// </summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
        }
    }
}
