// Plays the phone's part: starts the app's launcher activity, runs the main loop and prints the
// page on screen each time it changes. Stop it with Ctrl+C.
using System;
using Android.App;
using Android.OS;
using VelmeLia.Droid;
using Xamarin.Forms.Platform.Android;

FormsAppCompatActivity.PageShown += page => Console.WriteLine($"[screen] {page.GetType().Name} \"{page.Title}\" ({page.BindingContext?.GetType().Name})");
ActivityHost.Launch(typeof(SplashActivity));
Looper.Loop();
