using Prism.Navigation;
using VelmeLia.Database.Collections;
using VelmeLia.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelmeLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConsultaClientePage : ContentPage
    {
        System.Timers.Timer _timer;

        public ConsultaClientePage()
        {
            InitializeComponent();
            _timer = new System.Timers.Timer();
            _timer.Interval = 500;
            _timer.Elapsed += (a, s) =>
            {
                // AutoReset defaults to true, so disabling here makes each countdown fire once;
                // it comes before the search, so typing meanwhile starts a new countdown.
                // This handler runs on a pool thread.
                _timer.Enabled = false;
                (this.BindingContext as ConsultaClientePageViewModel)?.OnPesquisar();
            };
        }

        void SearchBar_TextChanged(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            // Disabling then re-enabling restarts the 500 ms countdown, so the search runs only
            // once typing pauses.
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
            _timer.Enabled = false;
        }
    }
}
