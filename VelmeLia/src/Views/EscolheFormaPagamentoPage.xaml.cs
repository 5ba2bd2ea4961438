/*
 * Code-behind for a Xamarin.Forms page whose layout is defined in XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelmeLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EscolheFormaPagamentoPage : ContentPage
    {
        public EscolheFormaPagamentoPage ()
        {
            // Builds the XAML layout; named elements are available only after this call.
            InitializeComponent ();
        }
    }
}
