/*
 * Imports an existing order by its number through PedidosService and shows a loading indicator
 * while it runs. A true result reports success and a false one reports that no order was found,
 * and both then return to the previous page. An exception reports the failure and keeps the page
 * open, so another number can be tried. The indicator is hidden in every case.
 */
using System;
using Acr.UserDialogs;
using Prism.Navigation;
using VelmeLia.Core.Services;
using Xamarin.Forms;

namespace VelmeLia.ViewModels
{
    public class ImportarPedidoPageViewModel : ViewModelBase
    {
        private int _numeroPedido;
        private PedidosService _pedidosService;
        private IUserDialogs _dialogs;

        #region "Commands"
        public System.Windows.Input.ICommand ImportarCommand { get; private set; }

        #endregion

        #region "Properties"
        /// <summary>
        /// Bound order number, which is 0 until the user enters one.
        /// </summary>
        public int NumeroPedido { get => _numeroPedido; set => SetProperty(ref _numeroPedido, value); }
        #endregion
        public ImportarPedidoPageViewModel(IUserDialogs dialogs, PedidosService pedidosService, INavigationService navigationService) : base(navigationService)
        {
            ImportarCommand = new Command(ImportarPedido);
            _pedidosService = pedidosService;
            _dialogs = dialogs;
        }
        public async void ImportarPedido()
        {
            try
            {
                _dialogs.ShowLoading("Importando pedido");
                var ret = await _pedidosService.ImportarPedido(NumeroPedido);

                if (ret)
                {
                    await _dialogs.AlertAsync("Pedido importado com sucesso");
                }
                else
                {
                    await _dialogs.AlertAsync("Nenhum pedido foi encontrado");
                }
                await NavigationService.GoBackAsync();
            }
            catch (Exception)
            {
                await _dialogs.AlertAsync("Pedido não importado");
            }
            finally
            {
                _dialogs.HideLoading();
            }
        }
    }
}
