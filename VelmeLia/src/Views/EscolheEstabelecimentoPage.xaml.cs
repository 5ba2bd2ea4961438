/*
 * Code-behind for a Xamarin.Forms page whose constructor only builds the controls declared in its
 * XAML.
 */
using VelmeLia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelmeLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EscolheEstabelecimentoPage : ContentPage
    {
        public EscolheEstabelecimentoPage()
        {
            InitializeComponent();
        }
    }
}
