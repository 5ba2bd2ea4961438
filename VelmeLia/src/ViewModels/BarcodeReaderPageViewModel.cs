/*
 * Drives the scanning page. Scanning and analysis start on; the first non-empty read turns both
 * off and goes back with the text under "barcode". Close turns them off and goes back with
 * nothing.
 */
using Prism.Navigation;
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace VelmeLia.ViewModels
{
    public class BarcodeReaderPageViewModel : ViewModelBase
    {
        private bool _isScanning;
        private bool _isAnalyzing;
        private string _result;
        /// <summary>
        /// Set on the first accepted read and never reset in this class.
        /// </summary>
        private bool _codigoLido;
        public ICommand QRScanResultCommand { get; set; }
        public ICommand CloseCommand { get; set; }

        public bool IsScanning
        {
            get { return _isScanning; }
            set { SetProperty(ref _isScanning, value); }
        }

        public bool IsAnalyzing
        {
            get { return _isAnalyzing; }
            set { SetProperty(ref _isAnalyzing, value); }
        }

        public string Result
        {
            get { return _result; }
            set { SetProperty(ref _result, value); }
        }


        public BarcodeReaderPageViewModel(INavigationService navigationService) : base(navigationService)
        {
            QRScanResultCommand = new Command(QRScanResult);
            CloseCommand = new Command(Close);
            IsScanning = true;
            IsAnalyzing = true;
        }

        private async void Close()
        {
            // Flags and navigation change on the UI thread.
            Device.BeginInvokeOnMainThread(async () =>
            {
                IsScanning = false;
                IsAnalyzing = false;
                await NavigationService.GoBackAsync();
            });
        }

        public async void QRScanResult(object result)
        {
            // Empty reads keep the scanner running. A null result throws on ToString. Only the
            // first code read goes back: reads that come before the queued work below has run
            // are dropped here.
            if (!string.IsNullOrEmpty(result.ToString()) && !_codigoLido)
            {
                _codigoLido = true;
                Device.BeginInvokeOnMainThread(async () =>
                {
                    IsScanning = false;
                    IsAnalyzing = false;
                    // The key "barcode" must match the name that the page navigated back to reads.
                    await NavigationService.GoBackAsync((("barcode", result.ToString())));
                });
            }
        }
    }
}
