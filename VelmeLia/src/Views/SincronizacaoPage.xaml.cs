/*
 * Code-behind for a Xamarin.Forms page whose content comes entirely from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelmeLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SincronizacaoPage : ContentPage
    {
        public SincronizacaoPage()
        {
            // Loads the XAML-declared controls; without this call the page stays empty.
            InitializeComponent();
        }
    }
}
