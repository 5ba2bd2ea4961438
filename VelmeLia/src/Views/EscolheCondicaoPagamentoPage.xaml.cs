/*
 * Code-behind for a Xamarin.Forms page laid out entirely in its XAML, which is compiled at build
 * time.
 */
using VelmeLia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelmeLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EscolheCondicaoPagamentoPage : ContentPage {
        public EscolheCondicaoPagamentoPage() {
            InitializeComponent();
        }
    }
}
