/*
 * Code-behind for a Xamarin.Forms page whose only working behavior is showing or hiding a per-row
 * options panel when a list cell is tapped.
 */
using VelmeLia.Renders;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelmeLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PedidosPage : ContentPage
    {       
        
        public PedidosPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();           
        }

        void TapGestureRecognizer_Tapped(object sender, System.EventArgs e)
        {

        }
        
        void ListViewEx_ItemTapped(object sender, ItemTappedEventArgs e)
        {
        }

        private void ViewCell_Tapped(object sender, EventArgs e)
        {
            // The lookup runs in the tapped cell's own name scope, so each row finds and toggles
            // its own panel.
            var stackLayout = ((ViewCell)sender).FindByName<StackLayout>("OptionView");

            stackLayout.IsVisible = !stackLayout.IsVisible;
            if (stackLayout.IsVisible)
            {
                // The height request follows the visibility: 75 when opened, 0 when closed.
                stackLayout.HeightRequest = 75;
            }
            else
            {
                stackLayout.HeightRequest = 0;
            }
        }
    }
}
