/*
 * Xamarin.Forms page whose constructor only builds the controls declared in its XAML.
 */
namespace VelmeLia.Views
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    public partial class ClienteTitulosPage : ContentPage
    {
        public ClienteTitulosPage()
        {
            InitializeComponent();
        }
    }
}
