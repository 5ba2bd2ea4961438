/*
 * Debounces search typing: each text change restarts a 500 ms timer, and the view model's search
 * runs only after typing pauses that long.
 */
using System.Timers;
using VelmeLia.ViewModels;
using Xamarin.Forms;

namespace VelmeLia.Views
{
    public partial class ConsultaProdutosPage : ContentPage
    {
        private Timer _timer;
        public ConsultaProdutosPage()
        {
            InitializeComponent();

            _timer = new Timer(500);
            // Elapsed fires on a thread-pool thread; disabling afterwards stops the auto-resetting
            // timer from repeating the search every 500 ms.
            _timer.Elapsed += (a, s) =>
            {
                (BindingContext as ConsultaProdutosPageViewModel)?.OnPesquisar();
                _timer.Enabled = false;
            };

        }

        void SearchBar_TextChanged(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            // Disabling then enabling restarts the countdown, so a keystroke at 300 ms moves the
            // search to 800 ms.
            _timer.Enabled = false;
            _timer.Enabled = true;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _timer.Enabled = false;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Cancels a pending search once the page leaves the screen.
            _timer.Enabled = false;
        }
    }
}
