/*
 * Code-behind for a XAML-compiled page whose constructor only builds the controls declared in its
 * XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelmeLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PedidosGrupoPage : ContentPage
    {
        public PedidosGrupoPage()
        {
            InitializeComponent();
        }
    }
}
