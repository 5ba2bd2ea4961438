// Plays the phone's part: starts the app's launcher activity, runs the main loop, prints the page
// on screen each time it changes, and does the touches read from standard input (Touches.cs). At
// the end of the input, or when the app's last activity closes, it quits.
using System;
using System.Threading;
using Android.App;
using Android.OS;
using Launcher;
using VelmeLia.Droid;
using Xamarin.Forms.Platform.Android;

FormsAppCompatActivity.PageShown += page => Console.WriteLine($"[screen] {page.GetType().Name} \"{page.Title}\" ({page.BindingContext?.GetType().Name})");
ActivityHost.Launch(typeof(SplashActivity));
new Thread(Touches.ReadInput) { IsBackground = true, Name = "touches" }.Start();
while (true)
{
    try
    {
        Looper.Loop();
        break;
    }
    catch (Exception e)
    {
        // On a phone the app would crash; here the run goes on.
        Console.WriteLine("[launcher] the main loop threw " + e);
    }
}
if (!Touches.InputEnded)
{
    Console.WriteLine("[launcher] the app has closed");
}
return 0;
