/*
 * Builds the welcome page from XAML and shows a logo loaded from an embedded resource.
 */
using System.Reflection;
using Xamarin.Forms;

namespace VelmeLia.Views
{
    public partial class WelcomePage : ContentPage
    {
        public WelcomePage()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates img from the XAML.
            img.Source = ImageSource.FromResource($"VelmeLia.Images.logo.png", (Assembly)null);
        }
    }
}
