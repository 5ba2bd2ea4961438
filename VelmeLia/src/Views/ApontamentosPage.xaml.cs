/*
 * Code-behind for a XAML-compiled page whose only logic beyond loading its layout is closing the
 * topmost popup each time the page appears.
 */
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelmeLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ApontamentosPage : ContentPage
    {
        public ApontamentosPage()
        {
            InitializeComponent();
        }

        [Obsolete]
        protected override void OnAppearing()
        {
            // The returned task is not awaited, so the base appearing handler runs without waiting
            // for the popup to close.
            PopupNavigation.PopAsync();
            base.OnAppearing();
        }
    }
}
