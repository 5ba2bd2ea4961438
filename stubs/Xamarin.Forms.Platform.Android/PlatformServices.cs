// Stand-in for Xamarin.Forms.Platform.Android's platform services: not the real Android platform.
// The main looper is Forms' main thread, timers and the animation ticker are looper posts, and
// sizes are estimated from text and font size since nothing is drawn.
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    sealed class AndroidPlatformServices : IPlatformServices
    {
        static readonly HttpClient Http = new HttpClient();

        public bool IsInvokeRequired => Looper.MainLooper == null || !Looper.MainLooper.IsCurrentThread;

        /// <summary>
        /// Always Light here, unlike the real service, which reads the night-mode bits of the
        /// device configuration and can report Dark.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action)
        {
            new Handler(Looper.MainLooper).Post(action);
        }

        public Ticker CreateTicker() => new LooperTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => Hex(SHA256.HashData(Encoding.UTF8.GetBytes(input)));

        public string GetMD5Hash(string input) => Hex(MD5.HashData(Encoding.UTF8.GetBytes(input)));

        /// <summary>
        /// Material type scale, in device-independent units.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro:
                    return 10;
                case NamedSize.Small:
                    return 14;
                case NamedSize.Medium:
                    return 17;
                case NamedSize.Large:
                    return 22;
                case NamedSize.Body:
                    return 16;
                case NamedSize.Header:
                    return 96;
                case NamedSize.Title:
                    return 24;
                case NamedSize.Subtitle:
                    return 16;
                case NamedSize.Caption:
                    return 12;
                default:
                    return targetElementType == typeof(Button) ? 14 : 16;
            }
        }

        /// <summary>
        /// The host has no system colours: every name is unknown.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await Http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                return null;
            }
            return await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
        }

        public IIsolatedStorageFile GetUserStoreForApplication()
        {
            return new IsolatedStorage(Path.Combine(global::Android.App.Application.Context.FilesDir.ToString(), "isolated-storage"));
        }

        public void OpenUriAction(Uri uri)
        {
            var view = new Intent(Intent.ActionView).SetData(global::Android.Net.Uri.Parse(uri.ToString()));
            (ActivityHost.CurrentActivity ?? global::Android.App.Application.Context).StartActivity(view);
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            var handler = new Handler(Looper.MainLooper);
            long delay = (long)interval.TotalMilliseconds;
            void Tick()
            {
                if (callback())
                {
                    handler.PostDelayed(Tick, delay);
                }
            }
            handler.PostDelayed(Tick, delay);
        }

        public void QuitApplication()
        {
            foreach (var activity in ActivityHost.Activities)
            {
                activity.Finish();
            }
        }

        /// <summary>
        /// Text views ask for their text on one line (wrapped to the width given), with the font
        /// size as line height; other views ask for 40 x 40.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            string text = null;
            double fontSize = 0;
            double padding = 0;
            switch (view)
            {
                case Label label:
                    text = label.Text ?? label.FormattedText?.ToString();
                    fontSize = label.FontSize;
                    break;
                case Button button:
                    text = button.Text;
                    fontSize = button.FontSize;
                    padding = 16;
                    break;
                case Entry entry:
                    text = string.IsNullOrEmpty(entry.Text) ? entry.Placeholder : entry.Text;
                    fontSize = entry.FontSize;
                    padding = 12;
                    break;
                case SearchBar searchBar:
                    text = string.IsNullOrEmpty(searchBar.Text) ? searchBar.Placeholder : searchBar.Text;
                    fontSize = searchBar.FontSize;
                    padding = 12;
                    break;
            }
            if (fontSize <= 0)
            {
                return new SizeRequest(new Size(Math.Min(40, widthConstraint), Math.Min(40, heightConstraint)));
            }
            // For example, a Label "Hello" at font size 14 with 1000 units free gives lineWidth 5
            // × 14 × 0.55 = 38.5, so one line, height 14 × 1.3 = 18.2 and minimum width 14. The
            // real service instead has the element's renderer measure its native view.
            double lineWidth = (text ?? "").Length * fontSize * 0.55 + 2 * padding;
            double width = Math.Min(lineWidth, widthConstraint);
            // For example, 50 characters at size 14 with no padding need 385 units; with a
            // 100-unit constraint they wrap to ceil(385 / 100) = 4 lines, 72.8 high.
            double lines = width > 2 * padding ? Math.Max(1, Math.Ceiling((lineWidth - 2 * padding) / (width - 2 * padding))) : 1;
            double height = Math.Min(lines * fontSize * 1.3 + 2 * padding, heightConstraint);
            return new SizeRequest(new Size(width, height), new Size(Math.Min(width, fontSize + 2 * padding), height));
        }

        static string Hex(byte[] bytes) => Convert.ToHexString(bytes).ToLowerInvariant();
    }

    /// <summary>
    /// Forms' animation clock: one signal about every 16 ms on the main looper while enabled.
    /// </summary>
    sealed class LooperTicker : Ticker
    {
        int _generation;
        bool _enabled;

        protected override void EnableTimer()
        {
            if (_enabled)
            {
                return;
            }
            _enabled = true;
            Schedule(++_generation);
        }

        protected override void DisableTimer()
        {
            _enabled = false;
            _generation++;
        }

        void Schedule(int generation)
        {
            new Handler(Looper.MainLooper).PostDelayed(() =>
            {
                if (generation != _generation)
                {
                    return;
                }
                SendSignals(-1);
                if (generation == _generation)
                {
                    Schedule(generation);
                }
            }, 16);
        }
    }

    /// <summary>
    /// A phone screen in portrait: 1080 x 2340 pixels at 2.75 pixels per unit.
    /// </summary>
    sealed class AndroidDeviceInfo : DeviceInfo
    {
        public AndroidDeviceInfo()
        {
            CurrentOrientation = DeviceOrientation.Portrait;
        }

        public override Size PixelScreenSize => new Size(1080, 2340);

        /// <summary>
        /// These are fixed here, while the real device info reads the display metrics and follows
        /// rotation. The scaled size works out to about 392.7 × 850.9 units (1080 / 2.75 by 2340 /
        /// 2.75).
        /// </summary>
        public override Size ScaledScreenSize => new Size(PixelScreenSize.Width / ScalingFactor, PixelScreenSize.Height / ScalingFactor);

        public override double ScalingFactor => 2.75;
    }

    /// <summary>
    /// The Device.Styles label styles, sized from the named sizes.
    /// </summary>
    sealed class AndroidSystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            return new ResourceDictionary
            {
                { Device.Styles.TitleStyleKey, LabelStyle(NamedSize.Title) },
                { Device.Styles.SubtitleStyleKey, LabelStyle(NamedSize.Subtitle) },
                { Device.Styles.BodyStyleKey, LabelStyle(NamedSize.Body) },
                { Device.Styles.ListItemTextStyleKey, LabelStyle(NamedSize.Medium) },
                { Device.Styles.ListItemDetailTextStyleKey, LabelStyle(NamedSize.Small) },
                { Device.Styles.CaptionStyleKey, LabelStyle(NamedSize.Caption) }
            };
        }

        static Style LabelStyle(NamedSize size)
        {
            var style = new Style(typeof(Label));
            style.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(size, typeof(Label)) });
            return style;
        }
    }

    /// <summary>
    /// Forms' isolated storage: a folder of the app's files.
    /// </summary>
    sealed class IsolatedStorage : IIsolatedStorageFile
    {
        readonly string _root;

        public IsolatedStorage(string root)
        {
            _root = root;
            Directory.CreateDirectory(root);
        }

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(Full(path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));

        string Full(string path) => Path.Combine(_root, path.TrimStart('/'));
    }
}
