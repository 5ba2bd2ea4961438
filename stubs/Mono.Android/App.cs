// Stand-in for Mono.Android's Android.App (Activity, Application, ActivityAttribute): not the real
// Android. ActivityHost plays the phone's activity manager: it starts activities on the main looper
// and drives their lifecycle, keeping a back stack.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Util;
using AndroidX.Lifecycle;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public ConfigChanges ConfigurationChanges { get; set; }

        public string Icon { get; set; }

        public string Label { get; set; }

        public bool MainLauncher { get; set; }

        public bool NoHistory { get; set; }

        public string Theme { get; set; }
    }

    public enum Result
    {
        Canceled = 0,
        Ok = -1
    }

    public class Application : ContextWrapper
    {
        static readonly Application Instance = new Application();

        public Application()
            : base(null)
        {
        }

        /// <summary>
        /// The app-wide context.
        /// </summary>
        public static Context Context => Instance;
    }

    public class Activity : ContextWrapper
    {
        public Activity()
            : base(Application.Context)
        {
        }

        public Intent Intent { get; internal set; }

        public bool IsFinishing { get; internal set; }

        /// <summary>
        /// Where the host has brought the activity: Created, Started, Resumed, then Destroyed.
        /// </summary>
        public Lifecycle Lifecycle { get; } = new Lifecycle();

        /// <summary>
        /// The layout id last given to SetContentView (nothing is drawn).
        /// </summary>
        public int ContentViewId { get; private set; }

        internal int? ResultRequestCode { get; set; }

        internal Activity ResultTarget { get; set; }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        public virtual void OnLowMemory()
        {
        }

        public virtual void SetContentView(int layoutResID)
        {
            ContentViewId = layoutResID;
        }

        /// <summary>
        /// The host grants every permission; the answer arrives through the main looper.
        /// </summary>
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            foreach (var permission in permissions)
            {
                Log.Info("ActivityHost", "permission " + permission + " granted");
            }
            var results = permissions.Select(p => Permission.Granted).ToArray();
            new Handler(Looper.MainLooper).Post(() => OnRequestPermissionsResult(requestCode, permissions, results));
        }

        public virtual void StartActivityForResult(Intent intent, int requestCode)
        {
            ActivityHost.Start(this, intent, requestCode);
        }

        public virtual void Finish()
        {
            ActivityHost.Finish(this);
        }

        internal void Create() => Step(Lifecycle.State.Created, () => OnCreate(null));

        internal void Start() => Step(Lifecycle.State.Started, OnStart);

        internal void Restart() => Step(Lifecycle.State.Started, () =>
        {
            OnRestart();
            OnStart();
        });

        internal void Resume() => Step(Lifecycle.State.Resumed, OnResume);

        internal void Pause() => Step(Lifecycle.State.Started, OnPause);

        internal void Stop() => Step(Lifecycle.State.Created, OnStop);

        internal void Destroy() => Step(Lifecycle.State.Destroyed, OnDestroy);

        internal void DeliverResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

        void Step(Lifecycle.State state, Action callback)
        {
            Lifecycle.CurrentState = state;
            callback();
        }
    }

    /// <summary>
    /// The host's activity manager. A launcher calls Launch with the launcher activity and then
    /// Looper.Loop() on its main thread; the loop is quit when the last activity is destroyed.
    /// </summary>
    public static class ActivityHost
    {
        static readonly List<Activity> Stack = new List<Activity>();

        /// <summary>
        /// The app's package name, as its manifest gives it.
        /// </summary>
        public static string PackageName { get; set; } = "com.velmelia.app";

        /// <summary>
        /// The activity on top of the back stack (the one on screen), or null.
        /// </summary>
        public static Activity CurrentActivity
        {
            get
            {
                lock (Stack)
                {
                    return Stack.Count == 0 ? null : Stack[Stack.Count - 1];
                }
            }
        }

        /// <summary>
        /// The back stack, bottom first.
        /// </summary>
        public static IReadOnlyList<Activity> Activities
        {
            get
            {
                lock (Stack)
                {
                    return Stack.ToArray();
                }
            }
        }

        /// <summary>
        /// Posts the start of the activity on the main looper, preparing the calling thread's looper
        /// as the main one when there is none yet (or it has quit).
        /// </summary>
        public static void Launch(Type activityType)
        {
            // Android's runtime carries the legacy code pages (850 for the thermal printer); .NET
            // has them once registered.
            System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
            // The phone is a Brazilian one: its locale, pt-BR, is the culture the app runs in.
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = new System.Globalization.CultureInfo("pt-BR");
            System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = System.Globalization.CultureInfo.DefaultThreadCurrentCulture;
            System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.DefaultThreadCurrentCulture;
            if (Looper.MainLooper == null || Looper.MainLooper.HasQuit)
            {
                Looper.PrepareMainLooper();
            }
            Start(null, new Intent(Application.Context, activityType), null);
        }

        internal static void Start(Activity caller, Intent intent, int? requestCode)
        {
            new Handler(Looper.MainLooper).Post(() =>
            {
                if (intent.Component == null)
                {
                    // Nothing on this host handles implicit intents (share, view, settings): what
                    // would open is printed, and a caller waiting for a result gets Canceled.
                    Log.Info("ActivityHost", "no activity on this host for " + intent);
                    if (caller != null && requestCode.HasValue)
                    {
                        caller.DeliverResult(requestCode.Value, Result.Canceled, null);
                    }
                    return;
                }
                Show(caller, intent, requestCode);
            });
        }

        static void Show(Activity caller, Intent intent, int? requestCode)
        {
            var previous = CurrentActivity;
            previous?.Pause();
            var activity = (Activity)Activator.CreateInstance(intent.Component);
            activity.Intent = intent;
            activity.ResultTarget = requestCode.HasValue ? caller : null;
            activity.ResultRequestCode = requestCode;
            lock (Stack)
            {
                Stack.Add(activity);
            }
            Log.Info("ActivityHost", "start " + intent.Component.FullName);
            activity.Create();
            if (activity.IsFinishing)
            {
                return;
            }
            activity.Start();
            activity.Resume();
            if (previous != null && previous.Lifecycle.CurrentState != Lifecycle.State.Destroyed)
            {
                previous.Stop();
                var attribute = previous.GetType().GetCustomAttribute<ActivityAttribute>();
                if (attribute != null && attribute.NoHistory)
                {
                    previous.IsFinishing = true;
                    Remove(previous);
                }
            }
        }

        internal static void Finish(Activity activity)
        {
            if (activity.IsFinishing)
            {
                return;
            }
            activity.IsFinishing = true;
            new Handler(Looper.MainLooper).Post(() =>
            {
                bool wasOnTop = CurrentActivity == activity;
                if (activity.Lifecycle.CurrentState == Lifecycle.State.Resumed)
                {
                    activity.Pause();
                }
                lock (Stack)
                {
                    Stack.Remove(activity);
                }
                var next = CurrentActivity;
                if (wasOnTop && next != null)
                {
                    next.Restart();
                    next.Resume();
                }
                if (activity.Lifecycle.CurrentState == Lifecycle.State.Started)
                {
                    activity.Stop();
                }
                Remove(activity);
            });
        }

        static void Remove(Activity activity)
        {
            lock (Stack)
            {
                Stack.Remove(activity);
            }
            if (activity.Lifecycle.CurrentState != Lifecycle.State.Destroyed)
            {
                activity.Destroy();
            }
            if (activity.ResultTarget != null)
            {
                activity.ResultTarget.DeliverResult(activity.ResultRequestCode.Value, Result.Canceled, null);
            }
            Log.Info("ActivityHost", "destroyed " + activity.GetType().FullName);
            if (CurrentActivity == null)
            {
                Log.Info("ActivityHost", "no activity left; the main loop ends");
                Looper.MainLooper?.Quit();
            }
        }
    }
}
