using VelmeLia.Renders;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelmeLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EscolheClientePage : CustomContentPage
    {
        public EscolheClientePage()
        {
            // Builds the page from its XAML; named elements stay null before this call.
            InitializeComponent();
        }
    }
}
