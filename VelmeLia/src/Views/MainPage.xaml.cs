using VelmeLia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelmeLia.Views
{
    /// <summary>
    /// The home: the menu, the pending orders and the promotions as tabs.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : TabbedPage
    {
        public MainPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Back on the home asks before leaving the app.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            ((MainPageViewModel)BindingContext).BackButton();
            return true;
        }
    }
}
