// Stand-in for Xam.Plugins.Settings: not the real library. Values are kept in settings.json in
// the data folder ($VELMELIA_HOME, else ~/.velmelia), written on every change.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    /// <summary>
    /// Only int, string and DateTime overloads are declared here, with no Remove, Clear or Contains
    /// as in the real ISettings; this stub drops a key only when a null string is written.
    /// </summary>
    public interface ISettings
    {
        int GetValueOrDefault(string key, int defaultValue);

        string GetValueOrDefault(string key, string defaultValue);

        DateTime GetValueOrDefault(string key, DateTime defaultValue);

        bool AddOrUpdateValue(string key, int value);

        bool AddOrUpdateValue(string key, string value);

        bool AddOrUpdateValue(string key, DateTime value);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        static readonly Lazy<ISettings> _current = new Lazy<ISettings>(() => new SettingsImplementation());

        public static ISettings Current => _current.Value;
    }

    /// <summary>
    /// Each value is stored as text: ints and dates in the invariant culture (dates in the
    /// round-trip "o" format). A stored value that does not parse as the asked type reads as the
    /// default.
    /// </summary>
    public class SettingsImplementation : ISettings
    {
        public const string FileName = "settings.json";

        readonly object _sync = new object();
        readonly string _path;

        public SettingsImplementation() : this(Path.Combine(DataFolder(), FileName))
        {
        }

        public SettingsImplementation(string path)
        {
            _path = path;
        }

        public string FilePath => _path;

        public static string DataFolder()
        {
            var home = Environment.GetEnvironmentVariable("VELMELIA_HOME");
            if (string.IsNullOrWhiteSpace(home))
            {
                home = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".velmelia");
            }
            return home;
        }

        public int GetValueOrDefault(string key, int defaultValue)
        {
            var text = Read(key);
            return text != null && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : defaultValue;
        }

        public string GetValueOrDefault(string key, string defaultValue)
        {
            return Read(key) ?? defaultValue;
        }

        public DateTime GetValueOrDefault(string key, DateTime defaultValue)
        {
            var text = Read(key);
            return text != null && DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var value) ? value : defaultValue;
        }

        public bool AddOrUpdateValue(string key, int value)
        {
            return Write(key, value.ToString(CultureInfo.InvariantCulture));
        }

        public bool AddOrUpdateValue(string key, string value)
        {
            return Write(key, value);
        }

        public bool AddOrUpdateValue(string key, DateTime value)
        {
            return Write(key, value.ToString("o", CultureInfo.InvariantCulture));
        }

        string Read(string key)
        {
            lock (_sync)
            {
                return Load().TryGetValue(key, out var text) ? text : null;
            }
        }

        /// <summary>
        /// Stores the value (null removes the key); true when the stored value changed.
        /// </summary>
        bool Write(string key, string text)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }
            lock (_sync)
            {
                var values = Load();
                values.TryGetValue(key, out var old);
                if (old == text && (text != null || !values.ContainsKey(key)))
                {
                    return false;
                }
                if (text == null)
                {
                    values.Remove(key);
                }
                else
                {
                    values[key] = text;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(_path));
                var temporary = _path + ".tmp";
                File.WriteAllText(temporary, JsonSerializer.Serialize(values, new JsonSerializerOptions { WriteIndented = true }));
                File.Move(temporary, _path, true);
                return true;
            }
        }

        Dictionary<string, string> Load()
        {
            if (!File.Exists(_path))
            {
                return new Dictionary<string, string>();
            }
            return JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(_path)) ?? new Dictionary<string, string>();
        }
    }
}
