/*
 * Debounces search typing: each text change restarts a one-shot one-second timer, and only a full
 * second without typing calls OnPesquisar on the bound view model. Appearing or disappearing stops
 * the timer, dropping any pending search.
 */
using System.Timers;
using VelmeLia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelmeLia.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PesquisarPage : ContentPage {
        PesquisarPageViewModel _viewModel;
        readonly Timer _timer = new Timer(1000);

        public PesquisarPage() {
            InitializeComponent();
            _timer.AutoReset = false;
            // The search is skipped when BindingContext is not this view model type.
            _timer.Elapsed += (a, s) => (BindingContext as PesquisarPageViewModel)?.OnPesquisar();
        }

        void SearchBar_TextChanged(object sender, TextChangedEventArgs e) {
            // Restarting resets the countdown, so keys at 0.0s and 0.6s give one search at 1.6s.
            _timer.Stop();
            _timer.Start();
        }

        protected override void OnAppearing() {
            base.OnAppearing();
            _timer.Stop();
        }

        protected override void OnDisappearing() {
            base.OnDisappearing();
            _timer.Stop();
        }
    }
}
