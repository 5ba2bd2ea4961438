/*
 * A Xamarin.Forms page whose code-behind only builds the layout from its compiled XAML.
 */
using VelmeLia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelmeLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EscolheTipoPage : ContentPage
    {
        public EscolheTipoPage()
        {
            // Creates the XAML-declared controls, which must exist before anything uses them.
            InitializeComponent();
        }
    }
}
