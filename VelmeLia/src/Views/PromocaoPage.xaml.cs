/*
 * Only InitializeComponent runs here, loading XAML that is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelmeLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PromocaoPage : ContentPage
    {
        public PromocaoPage()
        {
            InitializeComponent();
        }
    }
}
