// Stand-in for Mono.Android's Android.OS (Bundle, Build, StrictMode, Environment, IParcelable): not
// the real Android. The host plays a phone on API 33 whose external storage is a folder of the data
// folder ($VELMELIA_HOME, else ~/.velmelia).
using System.IO;

namespace Android.OS
{
    /// <summary>
    /// Saved state; the host never restores an activity, so OnCreate always gets null.
    /// </summary>
    public class Bundle : Java.Lang.Object
    {
    }

    /// <summary>
    /// Marks objects an Intent can carry as extras.
    /// </summary>
    public interface IParcelable
    {
    }

    public enum BuildVersionCodes
    {
        M = 23,
        R = 30,
        Tiramisu = 33
    }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
        }
    }

    public static class StrictMode
    {
        static VmPolicy _vmPolicy = new VmPolicy();

        public static void SetVmPolicy(VmPolicy policy) => _vmPolicy = policy;

        public static VmPolicy GetVmPolicy() => _vmPolicy;

        /// <summary>
        /// A policy that detects nothing, which is what an empty Builder makes.
        /// </summary>
        public sealed class VmPolicy
        {
            public sealed class Builder
            {
                public VmPolicy Build() => new VmPolicy();
            }
        }
    }

    public static class Environment
    {
        public const string DirectoryDocuments = "Documents";

        /// <summary>
        /// The "external" folder of the data folder, created when asked for.
        /// </summary>
        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(DataFolder.Get("external"));
    }

    /// <summary>
    /// The host's data folder: $VELMELIA_HOME, else ~/.velmelia, read at each call so tests can
    /// point it elsewhere. Folders are created on demand.
    /// </summary>
    static class DataFolder
    {
        public static string Get(params string[] parts)
        {
            string root = System.Environment.GetEnvironmentVariable("VELMELIA_HOME");
            if (string.IsNullOrEmpty(root))
            {
                root = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile), ".velmelia");
            }
            string path = Path.Combine(root, Path.Combine(parts));
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
