using System;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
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

        public void Dispose()
        {
            Looper.MainLooper.Quit();
            _thread.Join();
        }
    }
}
