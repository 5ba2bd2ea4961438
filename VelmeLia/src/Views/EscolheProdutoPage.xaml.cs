/*
 * Xamarin.Forms page whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelmeLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EscolheProdutoPage : ContentPage
    {
        public EscolheProdutoPage()
        {
            // Builds the XAML controls, which are null before this call.
            InitializeComponent();
        }
    }
}
