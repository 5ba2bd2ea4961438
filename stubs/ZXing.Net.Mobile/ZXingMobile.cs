// Stand-in for ZXing.Net.Mobile (MobileBarcodeScanningOptions, ZXingScannerView, the Android
// PermissionsHandler): not the real library. There is no camera: frames are handed to the view
// (ScanFrame) and decoded by the ZXing.Net package with the view's options.
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;
using ZXing.Mobile;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        /// <summary>
        /// The formats to look for; empty means every format ZXing.Net knows.
        /// </summary>
        public List<BarcodeFormat> PossibleFormats { get; set; } = new List<BarcodeFormat>();

        public bool? AutoRotate { get; set; }

        public bool? TryHarder { get; set; }

        public static MobileBarcodeScanningOptions Default => new MobileBarcodeScanningOptions();
    }
}

namespace ZXing.Net.Mobile.Forms
{
    /// <summary>
    /// The scanner view. While IsScanning and IsAnalyzing are on, a decoded barcode whose format
    /// the options allow sets Result, raises OnScanResult and runs ScanResultCommand with it.
    /// </summary>
    public class ZXingScannerView : View
    {
        public delegate void ScanResultDelegate(Result result);

        public static readonly BindableProperty OptionsProperty =
            BindableProperty.Create(nameof(Options), typeof(MobileBarcodeScanningOptions), typeof(ZXingScannerView), null);

        public static readonly BindableProperty IsScanningProperty =
            BindableProperty.Create(nameof(IsScanning), typeof(bool), typeof(ZXingScannerView), false);

        public static readonly BindableProperty IsAnalyzingProperty =
            BindableProperty.Create(nameof(IsAnalyzing), typeof(bool), typeof(ZXingScannerView), true);

        public static readonly BindableProperty ResultProperty =
            BindableProperty.Create(nameof(Result), typeof(Result), typeof(ZXingScannerView), null, BindingMode.OneWayToSource);

        public static readonly BindableProperty ScanResultCommandProperty =
            BindableProperty.Create(nameof(ScanResultCommand), typeof(ICommand), typeof(ZXingScannerView), null);

        public event ScanResultDelegate OnScanResult;

        public MobileBarcodeScanningOptions Options
        {
            get => (MobileBarcodeScanningOptions)GetValue(OptionsProperty);
            set => SetValue(OptionsProperty, value);
        }

        public bool IsScanning
        {
            get => (bool)GetValue(IsScanningProperty);
            set => SetValue(IsScanningProperty, value);
        }

        public bool IsAnalyzing
        {
            get => (bool)GetValue(IsAnalyzingProperty);
            set => SetValue(IsAnalyzingProperty, value);
        }

        public Result Result
        {
            get => (Result)GetValue(ResultProperty);
            set => SetValue(ResultProperty, value);
        }

        public ICommand ScanResultCommand
        {
            get => (ICommand)GetValue(ScanResultCommandProperty);
            set => SetValue(ScanResultCommandProperty, value);
        }

        /// <summary>
        /// A camera frame: decoded with the options' formats, rotation and effort. Returns the
        /// result delivered, or null when the view is not scanning or nothing was found.
        /// </summary>
        public Result ScanFrame(LuminanceSource frame)
        {
            if (frame == null)
            {
                throw new ArgumentNullException(nameof(frame));
            }
            if (!IsScanning || !IsAnalyzing)
            {
                return null;
            }
            var options = Options ?? MobileBarcodeScanningOptions.Default;
            var reader = new BarcodeReaderGeneric
            {
                AutoRotate = options.AutoRotate ?? false
            };
            reader.Options.TryHarder = options.TryHarder ?? false;
            if (options.PossibleFormats != null && options.PossibleFormats.Count > 0)
            {
                reader.Options.PossibleFormats = new List<BarcodeFormat>(options.PossibleFormats);
            }
            var result = reader.Decode(frame);
            if (result == null)
            {
                return null;
            }
            RaiseScanResult(result);
            return result;
        }

        /// <summary>
        /// Delivers a result, when scanning and analysing are on and its format is allowed.
        /// </summary>
        public void RaiseScanResult(Result result)
        {
            if (result == null || !IsScanning || !IsAnalyzing)
            {
                return;
            }
            var formats = Options?.PossibleFormats;
            if (formats != null && formats.Count > 0 && !formats.Contains(result.BarcodeFormat))
            {
                return;
            }
            Result = result;
            OnScanResult?.Invoke(result);
            var command = ScanResultCommand;
            if (command != null && command.CanExecute(result))
            {
                command.Execute(result);
            }
        }
    }
}

namespace ZXing.Net.Mobile.Android
{
    /// <summary>
    /// Receives the activity's permission results and remembers whether the camera may be used.
    /// </summary>
    public static class PermissionsHandler
    {
        public const string CameraPermission = "android.permission.CAMERA";

        public static bool? CameraGranted { get; private set; }

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, global::Android.Content.PM.Permission[] grantResults)
        {
            if (permissions == null || grantResults == null)
            {
                return;
            }
            for (int i = 0; i < permissions.Length && i < grantResults.Length; i++)
            {
                if (permissions[i] == CameraPermission)
                {
                    CameraGranted = grantResults[i] == global::Android.Content.PM.Permission.Granted;
                }
            }
        }
    }
}
