/*
 * Shows an enlarged image passed as the "image" navigation parameter. CloseCommand goes back to
 * the previous page.
 */
using Prism.Navigation;
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace VelmeLia.ViewModels
{
    public class ProdutoImageZoomPageViewModel : ViewModelBase
    {
        private ImageSource _image;
        
        public ICommand CloseCommand { get; set; }

        public ImageSource Image
        {
            get => _image;
            set => SetProperty(ref _image, value);
        }

        public ProdutoImageZoomPageViewModel(INavigationService navigationService) : base(navigationService)
        {
            CloseCommand = new Command(Close);
        }

        private async void Close()
        {
            await NavigationService.GoBackAsync();
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // A missing value, or one that is not an ImageSource, leaves the current image in
            // place.
            if (parameters["image"] != null)
            {
                if (parameters["image"] is ImageSource)
                {
                    Image = (ImageSource) parameters["image"];
                }
            }
        }
    }
}
