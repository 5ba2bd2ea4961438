/*
 * Android activity that starts up the platform libraries, asks for storage, location and Bluetooth
 * permissions, and loads the shared Forms app with a Prism initializer that maps core interfaces
 * to their Android implementations. Permission results come back through
 * OnRequestPermissionsResult, which passes them on to Xamarin.Essentials and PermissionsHandler. A
 * back press goes first to the top page's custom action, then to the popup stack, and only then to
 * the default handling. Low-memory events are reported to App Center as errors.
 */
using Android;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using System;

using Xamarin.Forms;
using Android.Content.PM;
using Plugin.CurrentActivity;
using Xamarin.Essentials;
using ZXing.Net.Mobile.Android;
using VelmeLia.Droid;
using Prism;
using Prism.Ioc;
using VelmeLia.Droid.Utils;
using VelmeLia.Droid.Reports;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup;
using Rg.Plugins.Popup.Services;
using Acr.UserDialogs;
using AndroidX.Core.App;
using Xamarin.Forms.Platform.Android;
using VelmeLia.Interfaces;
using Android.Graphics;
using FFImageLoading.Forms.Platform;
using VelmeLia.Core.Reports;
using VelmeLia.Core.Interfaces;
using Plugin.InputKit;
using System.Diagnostics;
using System.Linq;
using VelmeLia.Renders;
using Android.Bluetooth;
using VelmeLia.Droid.Bluetooth;
using VelmeLia.Abstract.Bluetooth;
using Syncfusion.Licensing;
using AndroidX.Lifecycle;

namespace VelmeLia.Droid
{
    [Activity(Label = "VelmeLia", 
              MainLauncher = false, 
              Icon = "@mipmap/ic_launcher", 
              Theme = "@style/MainTheme", 
              ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]

    public class MainActivity : FormsAppCompatActivity
    {
        protected async override void OnCreate(Bundle bundle)
        {
            // These layout resources are set before base.OnCreate so that the Forms activity uses
            // them when it builds its tab bar and toolbar.
            FormsAppCompatActivity.TabLayoutResource = Resource.Layout.Tabbar;
            FormsAppCompatActivity.ToolbarResource = Resource.Layout.Toolbar;

            // The VM policy is built with no detections turned on, so it replaces any earlier VM
            // policy with one that checks nothing.
            StrictMode.SetVmPolicy(new StrictMode.VmPolicy.Builder().Build());
            SyncfusionLicenseProvider.RegisterLicense("YOUR_SYNCFUSION_LICENSE_KEY");
            base.OnCreate(bundle);

            Xamarin.Essentials.Platform.Init(this, bundle);
            // Xamarin.Essentials is given the activity before any permission request, because its
            // RequestAsync at the end of OnCreate needs the activity.
            CrossCurrentActivity.Current.Init(this, bundle);

            // Runtime permissions start at API 23. Android drops a second request made while one
            // is pending, so the Bluetooth scan and connect permissions go in the same request;
            // its results arrive in OnRequestPermissionsResult.
            if ((int)Build.VERSION.SdkInt >= 23)
            {
                string[] permisos = { Manifest.Permission.ReadExternalStorage,
                    Manifest.Permission.WriteExternalStorage,
                    Manifest.Permission.AccessCoarseLocation,
                    Manifest.Permission.AccessFineLocation,
                    Manifest.Permission.Bluetooth,
                    Manifest.Permission.BluetoothAdmin};
                // Scan and connect are appended only when SdkInt is 30 or higher. For example, API
                // 29 requests six permissions and API 31 requests eight.
                if ((int)Build.VERSION.SdkInt >= 30)
                {
                    permisos = permisos.Concat(new[] { Manifest.Permission.BluetoothConnect,
                        Manifest.Permission.BluetoothScan}).ToArray();
                }
                // Request code 0 tags this batch when its results reach
                // OnRequestPermissionsResult.
                RequestPermissions(permisos, 0);
            }
            UserDialogs.Init(this);
            Popup.Init(this, bundle);
            // These flags take effect only when they are set before Forms.Init.
            global::Xamarin.Forms.Forms.SetFlags(new string[] { "Visual_Experimental", "CollectionView_Experimental", "FastRenderers_Experimental" });
            global::Xamarin.Forms.Forms.Init(this, bundle);
            CachedImageRenderer.Init(true);

            // Prism calls AndroidInitializer.RegisterTypes so that the App's services resolve to
            // the Android classes registered below.
            LoadApplication(new App(new AndroidInitializer()));

            // OnCreate is async void, so Android does not wait for this request, and activity
            // creation finishes once this await yields.
            await global::Xamarin.Essentials.Permissions.RequestAsync<BLEPermission>();
        }

        /// <summary>
        /// On API 30 and higher, this opens the all-files-access settings screen for this package.
        /// On lower levels it does nothing.
        /// </summary>
        private void RequestPermission()
        {
            if ((int)Build.VERSION.SdkInt >= 30)
            {
                try
                {
                    Android.Net.Uri uri = Android.Net.Uri.Parse($"package:{BaseContext.ApplicationInfo.PackageName}");
                    Intent intent = new Intent(Android.Provider.Settings.ActionManageAppAllFilesAccessPermission);
                    intent.AddCategory(Intent.CategoryDefault);
                    intent.SetData(uri);
                    StartActivityForResult(intent, 2296);
                }
                catch (Exception)
                {
                    // The fallback opens the same settings action without the package URI or
                    // category, and it does not wait for a result.
                    Intent intent = new Intent();
                    intent.SetAction(Android.Provider.Settings.ActionManageAppAllFilesAccessPermission);
                    StartActivity(intent);
                }
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Essentials gets the results first, which completes any pending RequestAsync such as
            // the BLEPermission request. PermissionsHandler then sees the same arrays.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            PermissionsHandler.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }


        public override void OnLowMemory()
        {
            base.OnLowMemory();

            // The low-memory event is recorded as a handled error with this fixed message, not as
            // a crash.
            Microsoft.AppCenter.Crashes.Crashes.TrackError(new Exception("Memoria muito baixa"));
        }

        public override void OnBackPressed()
        {
            // The value is null when the top page of the main navigation stack is not a
            // CustomContentPage, and then the popup path below runs.
            var currentPage = Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.LastOrDefault() as CustomContentPage;
            //Check whether we have a custom action
            if (currentPage?.CustomBackButtonAction != null)
            {
                // A custom action takes over the whole press, so popups and default back handling
                // are skipped.
                currentPage?.CustomBackButtonAction();
                return;
            }

            // While a popup is showing, the library gives it the press and closes it unless the
            // popup handles the press itself; a popup still on top after that is closed here.
            // Otherwise the default back handling runs.
            var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
            if (Popup.SendBackPressed(base.OnBackPressed) && PopupNavigation.Instance.PopupStack.LastOrDefault() == popup)
            {
                // The pop is animated and not awaited, so OnBackPressed returns before the popup
                // is gone.
                PopupNavigation.Instance.PopAsync(true);
            }
        }
    }

    /// <summary>
    /// RegisterInstance shares one object for every resolve. Register creates a new object of the
    /// mapped class each time.
    /// </summary>
    public class AndroidInitializer : IPlatformInitializer
    {
        public void RegisterTypes(IContainerRegistry container)
        {
            container.RegisterInstance<ICheckNetworking>(new VelmeLia.Droid.Utils.CheckNetworking());
            container.RegisterInstance<IDialog>(new DialogService());
            container.Register<IApplicationUtils, ApplicationUtils>();
            container.Register<IFileManager, FileManager>();
            container.Register<IShareService, ShareService>();
            container.Register<IReportGeneration, VendaReport>();
            container.Register<IAdapter, BtAdapter>();
        }
    }
}
