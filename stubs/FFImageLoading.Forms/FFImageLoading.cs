// Stand-in for Xamarin.FFImageLoading.Forms (EmbeddedResourceImageSource, CachedImageRenderer.Init):
// not the real library.
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    /// <summary>
    /// An image read from an assembly's embedded resource named by the address
    /// "resource://Assembly.Folder.File.ext". The loaded assemblies are searched, with an exact
    /// name first, then ignoring case. A missing resource gives no stream and a message on
    /// standard error.
    /// </summary>
    public class EmbeddedResourceImageSource : StreamImageSource
    {
        public const string Scheme = "resource://";

        public EmbeddedResourceImageSource(Uri uri)
        {
            Uri = uri ?? throw new ArgumentNullException(nameof(uri));
            Stream = token => Task.FromResult(Open(ResourceName(uri)));
        }

        public Uri Uri { get; }

        /// <summary>
        /// The resource name as written: Uri lowercases the host, so the original text is used.
        /// </summary>
        public static string ResourceName(Uri uri)
        {
            var text = uri.OriginalString;
            if (text.StartsWith(Scheme, StringComparison.OrdinalIgnoreCase))
            {
                text = text.Substring(Scheme.Length);
            }
            var query = text.IndexOf('?');
            if (query >= 0)
            {
                text = text.Substring(0, query);
            }
            return text.TrimEnd('/');
        }

        static Stream Open(string name)
        {
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (var comparison in new[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase })
            {
                foreach (var assembly in assemblies)
                {
                    if (assembly.IsDynamic)
                    {
                        continue;
                    }
                    foreach (var resource in assembly.GetManifestResourceNames())
                    {
                        if (string.Equals(resource, name, comparison))
                        {
                            return assembly.GetManifestResourceStream(resource);
                        }
                    }
                }
            }
            Console.Error.WriteLine("[FFImageLoading] Embedded resource not found: " + name);
            return null;
        }

        public override string ToString()
        {
            return "EmbeddedResourceImageSource: " + Uri.OriginalString;
        }
    }
}

namespace FFImageLoading.Forms.Platform
{
    /// <summary>
    /// The Android renderer's start-up call.
    /// </summary>
    public static class CachedImageRenderer
    {
        public static bool IsInitialized { get; private set; }

        public static bool? FastRenderersEnabled { get; private set; }

        public static void Init(bool? enableFastRenderer)
        {
            FastRenderersEnabled = enableFastRenderer;
            IsInitialized = true;
        }
    }
}
