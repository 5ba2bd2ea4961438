using System.Windows.Input;
using Prism.Navigation;
using VelmeLia.Database.Collections;
using Xamarin.Forms;

namespace VelmeLia.ViewModels
{
    /// <summary>
    /// Shows one order item, with flags that tell whether its discount and surcharge are fixed
    /// values (shown as money) rather than percentages.
    /// </summary>
    public class InfoProdutoItemPageViewModel : ViewModelBase
    {
        /// <summary>
        /// True when the item's discount is a fixed amount; set only in Initialize.
        /// </summary>
        private bool _isValorDesconto;
        private bool _isValorAcrescimo;
        private Itens _item;

        #region "Commands"
        public ICommand ImageZoomCommand { get; set; }
        #endregion

        public bool IsValorDesconto { get => _isValorDesconto; set => SetProperty(ref _isValorDesconto, value); }
        public bool IsValorAcrescimo { get => _isValorAcrescimo; set => SetProperty(ref _isValorAcrescimo, value); }
        /// <summary>
        /// A promotion id above zero marks a promoted item, and 0 means none, which is the value
        /// given to items with no qualifying promotion; this reads Item, so Item must already be
        /// set.
        /// </summary>
        public bool IsPromo => Item.IdPromocao > 0;
        public Itens Item { get => _item; set => SetProperty(ref _item, value); }

        public InfoProdutoItemPageViewModel(INavigationService navigationService) : base(navigationService)
        {
            ImageZoomCommand = new Command(ImageZoom);
        }

        /// <summary>
        /// Item and both flags are filled only when an "item" parameter is passed; without it, Item
        /// stays null and both flags stay false.
        /// </summary>
        public override void Initialize(INavigationParameters parameters)
        {
            if (parameters["item"] != null)
            {
                Item = (Itens)parameters["item"];
                IsValorDesconto = Item.TipoDesconto == TipoValor.Valor;
                IsValorAcrescimo = Item.TipoAcrescimo == TipoValor.Valor;
            }
        }

        /// <summary>
        /// Forwards whatever the command parameter holds as the "image" parameter of the zoom page.
        /// </summary>
        private async void ImageZoom(object imageUrl)
        {
            var navParams = new NavigationParameters();
            navParams.Add("image", imageUrl);
            await NavigationService.NavigateAsync("ProdutoImageZoomPage", navParams);
        }
    }
}
