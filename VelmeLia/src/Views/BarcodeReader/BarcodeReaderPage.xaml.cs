/*
 * Shows a barcode scanner page with the navigation bar hidden, limiting the ZXing scanner to QR,
 * EAN-13, Code 39 and Code 128 codes, with auto-rotation off.
 */
using Xamarin.Forms;

namespace VelmeLia.Views.BarcodeReader
{
    public partial class BarcodeReaderPage : ContentPage
    {
        public BarcodeReaderPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();

            scanner.Options = new ZXing.Mobile.MobileBarcodeScanningOptions
            {
                PossibleFormats =
                        {
                            ZXing.BarcodeFormat.QR_CODE,
                            ZXing.BarcodeFormat.EAN_13,
                            ZXing.BarcodeFormat.CODE_39,
                            ZXing.BarcodeFormat.CODE_128
                        },
                AutoRotate = false
            };

        }
    }
}
