// Stand-in for Mono.Android's Android.Content (Context, Intent, BroadcastReceiver, ContentValues,
// ContentResolver) with Android.Content.PM and Android.Content.Res: not the real Android. Contexts
// hand out the host's services; media entries are files under the external storage folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Net;
using Android.OS;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string ConnectivityService = "connectivity";

        static readonly List<(BroadcastReceiver Receiver, IntentFilter Filter)> Receivers = new List<(BroadcastReceiver, IntentFilter)>();

        public virtual Resources Resources => Resources.Shared;

        public virtual ContentResolver ContentResolver => ContentResolver.Shared;

        public virtual ApplicationInfo ApplicationInfo => new ApplicationInfo(ActivityHost.PackageName);

        /// <summary>
        /// The app's private files: the "files" folder of the data folder.
        /// </summary>
        public virtual Java.IO.File FilesDir => new Java.IO.File(DataFolder.Get("files"));

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            // Only the connectivity service is known in this stub; every other name gives null,
            // while Android returns a manager for each system service name it defines.
            return name == ConnectivityService ? new ConnectivityManager() : null;
        }

        public virtual void StartActivity(Intent intent)
        {
            // This stub starts the activity from any context, whereas Android throws when a
            // context that is not an activity starts one without the new-task flag.
            ActivityHost.Start(this as Activity, intent, null);
        }

        public void StartActivity(Type type)
        {
            StartActivity(new Intent(this, type));
        }

        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (Receivers)
            {
                Receivers.Add((receiver, filter));
            }
            return null;
        }

        public virtual void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (Receivers)
            {
                Receivers.RemoveAll(r => r.Receiver == receiver);
            }
        }

        /// <summary>
        /// Delivers the intent on the main looper to each registered receiver whose filter has its
        /// action.
        /// </summary>
        public virtual void SendBroadcast(Intent intent)
        {
            List<BroadcastReceiver> targets;
            lock (Receivers)
            {
                // Receivers are matched on the intent's action alone in this stub, unlike
                // Android's IntentFilter matching, which also checks categories, data and MIME
                // type.
                targets = Receivers.Where(r => r.Filter.HasAction(intent.Action)).Select(r => r.Receiver).ToList();
            }
            foreach (var receiver in targets)
            {
                new Handler(Looper.MainLooper).Post(() => receiver.OnReceive(this, intent));
            }
        }
    }

    public class ContextWrapper : Context
    {
        readonly Context _base;

        public ContextWrapper(Context baseContext)
        {
            _base = baseContext;
        }

        /// <summary>
        /// With no base context this stub returns the wrapper itself, where Android's
        /// getBaseContext would give null until a base is attached.
        /// </summary>
        public Context BaseContext => _base ?? this;
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1
    }

    public class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionView = "android.intent.action.VIEW";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        readonly List<string> _categories = new List<string>();
        readonly Dictionary<string, object> _extras = new Dictionary<string, object>();

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        /// <summary>
        /// An explicit intent for the given activity class.
        /// </summary>
        public Intent(Context packageContext, System.Type type)
        {
            // The package context is ignored in this stub, whereas Android reads the package name
            // from it to build the component.
            Component = type;
        }

        public string Action { get; set; }

        public System.Type Component { get; private set; }

        public Android.Net.Uri Data { get; private set; }

        public string Type { get; private set; }

        public ActivityFlags Flags { get; private set; }

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent AddCategory(string category)
        {
            _categories.Add(category);
            return this;
        }

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            Type = null;
            return this;
        }

        public Intent SetType(string type)
        {
            Type = type;
            Data = null;
            return this;
        }

        public Intent SetDataAndType(Android.Net.Uri data, string type)
        {
            Data = data;
            Type = type;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            _extras[name] = value;
            return this;
        }

        public Intent PutExtra(string name, IParcelable value)
        {
            _extras[name] = value;
            return this;
        }

        public Java.Lang.Object GetParcelableExtra(string name)
        {
            return _extras.TryGetValue(name, out var value) ? value as Java.Lang.Object : null;
        }

        public static Intent CreateChooser(Intent target, string title)
        {
            return new Intent(ActionChooser).PutExtra(ExtraIntent, target).PutExtra(ExtraTitle, title);
        }

        public override string ToString()
        {
            var parts = new List<string>();
            if (Action != null)
            {
                parts.Add("act=" + Action);
            }
            if (_categories.Count > 0)
            {
                parts.Add("cat=[" + string.Join(",", _categories) + "]");
            }
            if (Data != null)
            {
                parts.Add("dat=" + Data);
            }
            if (Type != null)
            {
                parts.Add("typ=" + Type);
            }
            if (Flags != 0)
            {
                parts.Add("flg=0x" + ((int)Flags).ToString("x"));
            }
            if (Component != null)
            {
                parts.Add("cmp=" + Component.FullName);
            }
            if (_extras.Count > 0)
            {
                parts.Add("extras={" + string.Join(", ", _extras.Select(e => e.Key + "=" + e.Value)) + "}");
            }
            return "Intent { " + string.Join(" ", parts) + " }";
        }
    }

    public class IntentFilter : Java.Lang.Object
    {
        readonly List<string> _actions = new List<string>();

        public IntentFilter(string action)
        {
            _actions.Add(action);
        }

        public void AddAction(string action) => _actions.Add(action);

        public bool HasAction(string action) => _actions.Contains(action);
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }

        public bool Exported { get; set; }
    }

    public class ContentValues : Java.Lang.Object
    {
        readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        public void Put(string key, string value) => _values[key] = value;

        public string GetAsString(string key) => _values.TryGetValue(key, out var value) ? value : null;
    }

    /// <summary>
    /// Media entries: Insert on a MediaStore content URI reserves a file under the external storage
    /// folder (relative_path/_display_name, with the extension of its MIME type) and returns the
    /// entry's URI; OpenOutputStream writes that file. file:// URIs are opened directly.
    /// </summary>
    public class ContentResolver : Java.Lang.Object
    {
        internal static readonly ContentResolver Shared = new ContentResolver();

        static readonly Dictionary<string, string> Extensions = new Dictionary<string, string>
        {
            { "application/pdf", ".pdf" },
            { "image/jpeg", ".jpg" },
            { "image/png", ".png" }
        };

        readonly Dictionary<string, string> _files = new Dictionary<string, string>();
        long _lastId;

        public Android.Net.Uri Insert(Android.Net.Uri url, ContentValues values)
        {
            string baseUri = url.ToString().TrimEnd('/');
            if (!baseUri.StartsWith("content://media/"))
            {
                throw new ArgumentException("Unknown URL " + url);
            }
            // Without a relative path this stub always uses Download, whereas Android's MediaStore
            // picks the default folder from the collection and the MIME type, such as Pictures for
            // images.
            string folder = Path.Combine(Android.OS.Environment.ExternalStorageDirectory.ToString(), values.GetAsString(Android.Provider.MediaStore.IMediaColumns.RelativePath) ?? "Download");
            string name = values.GetAsString(Android.Provider.MediaStore.IMediaColumns.DisplayName) ?? "file";
            string mime = values.GetAsString(Android.Provider.MediaStore.IMediaColumns.MimeType);
            if (mime != null && Extensions.TryGetValue(mime, out var extension) && !name.EndsWith(extension, StringComparison.OrdinalIgnoreCase))
            {
                name += extension;
            }
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, name);
            for (int n = 1; System.IO.File.Exists(path); n++)
            {
                path = Path.Combine(folder, Path.GetFileNameWithoutExtension(name) + " (" + n + ")" + Path.GetExtension(name));
            }
            System.IO.File.WriteAllBytes(path, new byte[0]);
            lock (_files)
            {
                var uri = Android.Net.Uri.Parse(baseUri + "/" + (++_lastId));
                _files[uri.ToString()] = path;
                return uri;
            }
        }

        /// <summary>
        /// Modes as on Android: "w"/"wt" truncate, "wa" appends, "rw" keeps, "rwt" truncates.
        /// </summary>
        public Stream OpenOutputStream(Android.Net.Uri uri, string mode)
        {
            string path = PathOf(uri);
            switch (mode)
            {
                case "w":
                case "wt":
                    return new FileStream(path, FileMode.Create, FileAccess.Write);
                case "wa":
                    return new FileStream(path, FileMode.Append, FileAccess.Write);
                case "rw":
                    return new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite);
                case "rwt":
                    return new FileStream(path, FileMode.Create, FileAccess.ReadWrite);
                default:
                    throw new ArgumentException("Bad mode: " + mode);
            }
        }

        string PathOf(Android.Net.Uri uri)
        {
            string text = uri.ToString();
            if (text.StartsWith("file://"))
            {
                return text.Substring("file://".Length);
            }
            lock (_files)
            {
                if (_files.TryGetValue(text, out var path))
                {
                    return path;
                }
            }
            throw new FileNotFoundException("No content provider entry for " + text);
        }
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400
    }

    public class ApplicationInfo : Java.Lang.Object
    {
        public ApplicationInfo(string packageName)
        {
            PackageName = packageName;
        }

        public string PackageName { get; }
    }
}

namespace Android.Content.Res
{
    /// <summary>
    /// Resource names and their ids. Views register the framework ids they carry (for example the
    /// SearchView's "android:id/search_mag_icon"); an unknown name gives 0, as on Android.
    /// </summary>
    public class Resources : Java.Lang.Object
    {
        internal static readonly Resources Shared = new Resources();

        static readonly Dictionary<string, int> Ids = new Dictionary<string, int>();

        public int GetIdentifier(string name, string defType, string defPackage)
        {
            string key = Qualify(name, defType, defPackage);
            lock (Ids)
            {
                return key != null && Ids.TryGetValue(key, out var id) ? id : 0;
            }
        }

        /// <summary>
        /// Gives a framework resource ("package:type/entry") its id, the same one on every call.
        /// </summary>
        internal static int Register(string qualifiedName)
        {
            lock (Ids)
            {
                if (!Ids.TryGetValue(qualifiedName, out var id))
                {
                    id = 0x01020000 + Ids.Count + 1;
                    Ids[qualifiedName] = id;
                }
                return id;
            }
        }

        static string Qualify(string name, string defType, string defPackage)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            int colon = name.IndexOf(':');
            string package = colon >= 0 ? name.Substring(0, colon) : defPackage;
            string rest = colon >= 0 ? name.Substring(colon + 1) : name;
            int slash = rest.IndexOf('/');
            string type = slash >= 0 ? rest.Substring(0, slash) : defType;
            string entry = slash >= 0 ? rest.Substring(slash + 1) : rest;
            if (package == null || type == null)
            {
                return null;
            }
            return package + ":" + type + "/" + entry;
        }
    }
}
