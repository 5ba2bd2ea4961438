/*
 * Xamarin.Forms page code-behind whose constructor only builds its XAML-declared layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelmeLia.Views {
    public partial class ImportarPedidoPage : ContentPage
    {
        public ImportarPedidoPage()
        {
            InitializeComponent();
        }
    }
}
