// Stand-in for Plugin.CurrentActivity: not the real library. It knows the activity it was given
// (Init in the activity's OnCreate, or the Activity setter); until then Activity is null.
using System;
using Android.App;
using Android.Content;
using Android.OS;

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        /// <summary>
        /// The activity on screen; null until Init or the setter gives one.
        /// </summary>
        Activity Activity { get; set; }

        /// <summary>
        /// The app-wide context (Android.App.Application.Context).
        /// </summary>
        Context AppContext { get; }

        void Init(Activity activity, Bundle bundle);
    }

    public static class CrossCurrentActivity
    {
        static readonly Lazy<ICurrentActivity> _current = new Lazy<ICurrentActivity>(() => new CurrentActivityImplementation());

        public static ICurrentActivity Current => _current.Value;
    }

    public class CurrentActivityImplementation : ICurrentActivity
    {
        readonly object _sync = new object();
        Activity _activity;

        public Activity Activity
        {
            get
            {
                lock (_sync)
                {
                    return _activity;
                }
            }
            set
            {
                lock (_sync)
                {
                    _activity = value;
                }
            }
        }

        public Context AppContext => Application.Context;

        public void Init(Activity activity, Bundle bundle)
        {
            if (activity == null)
            {
                throw new ArgumentNullException(nameof(activity));
            }
            lock (_sync)
            {
                _activity = activity;
            }
        }
    }
}
