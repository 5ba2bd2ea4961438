// Stand-in for Prism.Core / Prism.Forms (Prism.Navigation: parameters, results, lifecycle
// interfaces, extensions): not the real library.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace Prism
{
    /// <summary>
    /// Implemented by a tab page or its view model: IsActive follows the selected tab.
    /// </summary>
    public interface IActiveAware
    {
        bool IsActive { get; set; }

        event EventHandler IsActiveChanged;
    }
}

namespace Prism.Navigation
{
    public enum NavigationMode
    {
        Back,
        New,
        Forward,
        Refresh
    }

    public interface INavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        /// <summary>
        /// Null when the key is absent.
        /// </summary>
        object this[string key] { get; }

        int Count { get; }

        void Add(string key, object value);

        bool ContainsKey(string key);

        T GetValue<T>(string key);

        bool TryGetValue<T>(string key, out T value);
    }

    public class NavigationParameters : INavigationParameters
    {
        readonly List<KeyValuePair<string, object>> _entries = new List<KeyValuePair<string, object>>();

        /// <summary>
        /// Set by the navigation service before the parameters reach the pages.
        /// </summary>
        internal NavigationMode? Mode { get; set; }

        /// <summary>
        /// This stub has only the empty constructor; Prism's NavigationParameters also has one that
        /// takes a query string such as "id=3" and parses it into entries.
        /// </summary>
        public NavigationParameters()
        {
        }

        public object this[string key]
        {
            get
            {
                foreach (var entry in _entries)
                {
                    if (entry.Key == key)
                    {
                        return entry.Value;
                    }
                }
                return null;
            }
        }

        public int Count => _entries.Count;

        public void Add(string key, object value)
        {
            _entries.Add(new KeyValuePair<string, object>(key, value));
        }

        public bool ContainsKey(string key)
        {
            foreach (var entry in _entries)
            {
                if (entry.Key == key)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// default(T) when the key is absent; a value of another type is converted where it can be.
        /// </summary>
        public T GetValue<T>(string key)
        {
            foreach (var entry in _entries)
            {
                if (entry.Key == key)
                {
                    if (TryConvert(entry.Value, out T converted))
                    {
                        return converted;
                    }
                    throw new InvalidCastException($"Navigation parameter '{key}' holds {entry.Value.GetType().FullName}, not {typeof(T).FullName}");
                }
            }
            return default(T);
        }

        public bool TryGetValue<T>(string key, out T value)
        {
            foreach (var entry in _entries)
            {
                if (entry.Key == key && TryConvert(entry.Value, out value))
                {
                    return true;
                }
            }
            value = default(T);
            return false;
        }

        static bool TryConvert<T>(object value, out T result)
        {
            if (value is T typed)
            {
                result = typed;
                return true;
            }
            result = default(T);
            if (value == null)
            {
                return !typeof(T).IsValueType || Nullable.GetUnderlyingType(typeof(T)) != null;
            }
            var target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            try
            {
                if (target.IsEnum)
                {
                    result = (T)(value is string text ? Enum.Parse(target, text, true) : Enum.ToObject(target, value));
                    return true;
                }
                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
                {
                    result = (T)Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
                    return true;
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException || ex is ArgumentException)
            {
            }
            return false;
        }

        internal static NavigationParameters CopyOf(INavigationParameters source, NavigationMode mode)
        {
            var copy = new NavigationParameters { Mode = mode };
            if (source != null)
            {
                foreach (var entry in source)
                {
                    copy.Add(entry.Key, entry.Value);
                }
            }
            return copy;
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            return _entries.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public static class INavigationParametersExtensions
    {
        /// <summary>
        /// The way the page was reached: New for NavigateAsync, Back for GoBackAsync.
        /// </summary>
        public static NavigationMode GetNavigationMode(this INavigationParameters parameters)
        {
            if (parameters is NavigationParameters own && own.Mode.HasValue)
            {
                return own.Mode.Value;
            }
            // When the parameters carry no mode, as with a NavigationParameters built outside the
            // navigation service or another implementation, this stub answers New, while Prism's
            // GetNavigationMode throws because no mode is available.
            return NavigationMode.New;
        }
    }

    public interface INavigationResult
    {
        bool Success { get; }

        Exception Exception { get; }
    }

    public class NavigationResult : INavigationResult
    {
        public bool Success { get; set; }

        public Exception Exception { get; set; }
    }

    public interface INavigatedAware
    {
        void OnNavigatedFrom(INavigationParameters parameters);

        void OnNavigatedTo(INavigationParameters parameters);
    }

    public interface INavigationAware : INavigatedAware
    {
    }

    public interface IInitialize
    {
        void Initialize(INavigationParameters parameters);
    }

    public interface IInitializeAsync
    {
        Task InitializeAsync(INavigationParameters parameters);
    }

    public interface IDestructible
    {
        void Destroy();
    }

    public interface INavigationService
    {
        Task<INavigationResult> NavigateAsync(string name);

        Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters);

        Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters, bool? useModalNavigation, bool animated);

        Task<INavigationResult> GoBackAsync();

        Task<INavigationResult> GoBackAsync(INavigationParameters parameters);
    }

    public static class INavigationServiceExtensions
    {
        /// <summary>
        /// GoBackAsync(("barcode", text)): the pairs become the navigation parameters.
        /// </summary>
        public static Task<INavigationResult> GoBackAsync(this INavigationService navigationService, params (string Key, object Value)[] parameters)
        {
            var navigationParameters = new NavigationParameters();
            foreach (var (key, value) in parameters)
            {
                navigationParameters.Add(key, value);
            }
            return navigationService.GoBackAsync(navigationParameters);
        }
    }
}

namespace Prism.Navigation.TabbedPages
{
    public static class INavigationServiceExtensions
    {
        /// <summary>
        /// Selects the tab of the enclosing TabbedPage whose page (or NavigationPage root) has the
        /// given type name or registered name.
        /// </summary>
        public static Task<INavigationResult> SelectTabAsync(this INavigationService navigationService, string name, INavigationParameters parameters = null)
        {
            if (navigationService is PageNavigationService service)
            {
                return service.SelectTabAsync(name, parameters);
            }
            var error = new NotSupportedException("SelectTabAsync needs the Prism page navigation service");
            Console.Error.WriteLine("[Prism] SelectTabAsync(\"" + name + "\") failed: " + error.Message);
            return Task.FromResult<INavigationResult>(new NavigationResult { Success = false, Exception = error });
        }
    }
}
