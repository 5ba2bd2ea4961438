using System;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Rg.Plugins.Popup.Services;
using VelmeLia.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace VelmeLia.Tests
{
    /// <summary>
    /// Starts the app as the launcher does (SplashActivity and the main loop) on a thread of its
    /// own, and runs test code on that loop.
    /// </summary>
    public sealed class AppHost : IDisposable
    {
        private readonly Thread _thread;

        private AppHost()
        {
            _thread = new Thread(() =>
            {
                ActivityHost.Launch(typeof(SplashActivity));
                Looper.Loop();
            });
            _thread.Start();
        }

        /// <summary>
        /// Starts the app and waits until the page of type TPage is on screen.
        /// </summary>
        public static async Task<(AppHost Host, TPage Page)> Start<TPage>() where TPage : Page
        {
            var shown = WaitFor<TPage>();
            var host = new AppHost();
            return (host, await shown);
        }

        public static Task<TPage> WaitFor<TPage>() where TPage : Page
        {
            var shown = new TaskCompletionSource<TPage>(TaskCreationOptions.RunContinuationsAsynchronously);
            Action<Page> handler = null;
            handler = page =>
            {
                if (page is TPage found)
                {
                    FormsAppCompatActivity.PageShown -= handler;
                    shown.TrySetResult(found);
                }
            };
            FormsAppCompatActivity.PageShown += handler;
            return shown.Task.WaitAsync(TimeSpan.FromSeconds(30));
        }

        /// <summary>
        /// Runs the action on the main loop, as a touch would, and waits for it to return.
        /// </summary>
        public static Task<T> OnLoop<T>(Func<T> action)
        {
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            new Handler(Looper.MainLooper).Post(() =>
            {
                try
                {
                    done.SetResult(action());
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            return done.Task;
        }

        public static Task OnLoop(Action action) => OnLoop(() =>
        {
            action();
            return true;
        });

        /// <summary>
        /// Runs the action on the main loop and waits until the page of type TPage is on screen.
        /// </summary>
        public static async Task<TPage> Show<TPage>(Action action) where TPage : Page
        {
            var shown = WaitFor<TPage>();
            await OnLoop(action);
            return await shown;
        }

        /// <summary>
        /// Waits, up to 30 s, until the condition (checked on the main loop) holds.
        /// </summary>
        public static async Task Until(Func<bool> condition)
        {
            var limit = DateTime.UtcNow.AddSeconds(30);
            while (!await OnLoop(condition))
            {
                if (DateTime.UtcNow > limit)
                {
                    throw new TimeoutException("The condition did not hold within 30 s");
                }
                await Task.Delay(50);
            }
        }

        public void Dispose()
        {
            // The popup stack is static and would outlive this app: popups left open are closed,
            // unless the main loop ended with the last activity.
            if (_thread.IsAlive) OnLoop(() =>
            {
                while (PopupNavigation.Instance.PopupStack.Count > 0)
                {
                    PopupNavigation.Instance.PopAsync();
                }
            }).Wait();
            Looper.MainLooper.Quit();
            _thread.Join();
        }
    }
}
