/*
 * Code-behind of a XAML-compiled Xamarin.Forms page; construction only builds the markup-defined
 * view.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelmeLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TestePage : ContentPage
    {
        public TestePage()
        {
            InitializeComponent();
        }
    }
}
