/*
 * Xamarin.Forms page code-behind whose layout is compiled from XAML at build time.
 */
using VelmeLia.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelmeLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CadastroClientePage : ContentPage
    {
        public CadastroClientePage()
        {
            // Builds the controls declared in XAML; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
