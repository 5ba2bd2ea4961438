/*
 * Code-behind of a Xamarin.Forms page whose constructor only builds its XAML-defined view.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelmeLia.Views
{
    public partial class VisualizarClientePage : ContentPage
    {
        public VisualizarClientePage()
        {
            InitializeComponent();
        }
    }
}
