using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelmeLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProdutoImageZoomPage : PopupPage
    {
        /// <summary>
        /// Opened by name through Prism, the image comes to the view model as "image".
        /// </summary>
        public ProdutoImageZoomPage()
        {
            InitializeComponent();
        }

        public ProdutoImageZoomPage(ImageSource image)
        {
            // InitializeComponent creates imageZoom from the XAML, so the image can only be
            // assigned after this call.
            InitializeComponent();
            imageZoom.Source = image;
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            // Closes the topmost popup on the popup stack, which is this page while it is showing.
            PopupNavigation.Instance.PopAsync();
        }
    }
}
