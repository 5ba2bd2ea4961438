/*
 * Code-behind for a Xamarin.Forms page whose XAML is compiled at build time.
 */
using Prism.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelmeLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : ContentPage
    {
        public SettingsPage()
        {
            // Creates the elements declared in XAML; they are unavailable until this runs.
            InitializeComponent();
        }
    }
}
