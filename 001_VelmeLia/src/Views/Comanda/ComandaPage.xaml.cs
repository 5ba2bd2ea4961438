using System.CodeDom.Compiler;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelmeLia.Views.Comanda
{
    [XamlFilePath("Views\\Comanda\\ComandaPage.xaml")]
    public partial class ComandaPage : ContentPage
    {
        public ComandaPage()
        {
            // Loads the XAML layout; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
