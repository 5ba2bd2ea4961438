/*
 * Launcher activity that shows the Splash layout and starts MainActivity after 500 milliseconds.
 * NoHistory keeps the splash out of the back stack, so going back from MainActivity does not
 * return to it.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using AndroidX.AppCompat.App;

namespace VelmeLia.Droid
{
    [Activity(Label = "VelmeLia",
         Icon = "@mipmap/ic_launcher",
         MainLauncher = true,
         ConfigurationChanges =
           ConfigChanges.Orientation | ConfigChanges.ScreenSize,
        Theme = "@style/MainTheme",
         NoHistory = true
         )]
public class SplashActivity : AppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
  
            SetContentView(Resource.Layout.Splash);
            new Handler().PostDelayed(() => {
                this.StartActivity(typeof(MainActivity));               
            }, 500
            );
        }
    }
}
