/*
 * Xamarin.Forms page; its constructor does nothing but build its XAML-declared controls.
 */
namespace VelmeLia.Views
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    public partial class ConfiguracoesPage : ContentPage
    {
        public ConfiguracoesPage()
        {
            InitializeComponent();
        }
    }
}
