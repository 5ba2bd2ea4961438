/*
 * Xamarin.Forms page that only builds its XAML-declared controls.
 */
namespace VelmeLia.Views
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfigurarVendasPage : ContentPage
    {
        public ConfigurarVendasPage()
        {
            InitializeComponent();
        }
    }
}
