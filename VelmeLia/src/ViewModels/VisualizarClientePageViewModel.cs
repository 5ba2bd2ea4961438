/*
 * Shows one client received through the navigation parameter "cliente" and offers actions on it:
 * opening its address in Waze or Google Maps, deleting it, and routing to its titles or its recent
 * orders. On construction it keeps the order PedidosService holds at that moment. When the page is
 * left by back navigation, it hands that saved order to NovoPedido.
 */
using Acr.UserDialogs;
using Prism.Common;
using Prism.Navigation;
using VelmeLia.Core.Models;
using VelmeLia.Core.Services;
using VelmeLia.Database.Collections;
using VelmeLia.Interfaces;
using System;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace VelmeLia.ViewModels
{
    public class VisualizarClientePageViewModel : ViewModelBase
    {
        private Clientes _cliente;

        private readonly ClientesService _clientesService;
        private readonly IRouterService _routerService;
        private readonly INavigationService _navigationService;
        private readonly IUserDialogs _dialogs;

        /// <summary>
        /// Captured in the constructor, before any navigation away from this page, and used only
        /// when leaving by back navigation.
        /// </summary>
        Pedidos _pedidoAtual;
        PedidosService _pedidosService;
        public ICommand TitulosCommand { get; set; }
        public ICommand ExcluirClienteCommand { get; set; }
        public ICommand ShowInMapCommand { get; private set; }
        public ICommand PedidosCommand { get; private set; }

        public Clientes Cliente
        {
            get => _cliente;
            set => SetProperty(ref _cliente, value);
        }

        public VisualizarClientePageViewModel(
            PedidosService pedidosService,
            IRouterService routerService,
            ClientesService clientesService,
            INavigationService navigationService,
            IUserDialogs dialogs)
        {
            _clientesService = clientesService;
            _routerService = routerService;
            _navigationService = navigationService;
            _dialogs = dialogs;

            TitulosCommand = new Command(OpenTitulos);
            ExcluirClienteCommand = new Command(ExcluirCliente);
            ShowInMapCommand = new Command(ShowInMap);
            PedidosCommand = new Command(OpenPedidos);
            _pedidosService = pedidosService;
            _pedidoAtual = pedidosService.Pedido;
        }

        private async void ShowInMap()
        {
            // Any result other than the two app names, such as Cancelar, falls through both
            // branches and does nothing.
            var clienteAbrirPor = await _dialogs.ActionSheetAsync("Abrir em", "Cancelar", default, default, new string[] { "Waze", "Google Maps" });
            if (clienteAbrirPor == "Google Maps")
            {
                // The address is given as separate parts with the country fixed to Brasil; the map
                // app that Map.OpenAsync launches resolves it.
                var placemark = new Placemark
                {
                    CountryName = "Brasil",
                    Thoroughfare = Cliente.Endereco + ", " + Cliente.Numero,
                    Locality = Cliente.Cidade.Nome,
                    PostalCode = Cliente.Cep,
                };

                var options = new MapLaunchOptions();
                try
                {
                    await Map.OpenAsync(placemark, options);
                }
                catch (Exception ex)
                {
                    // Any failure to launch is reported as no navigation app found, whatever its
                    // cause.
                    await _dialogs.AlertAsync("Nenhum aplicativo de navegaçao foi encontrado");
                }
            }
            else if (clienteAbrirPor == "Waze")
            {
                try
                {
                    // Waze gets a single free-text search built as Endereco, Numero - Bairro -
                    // city name, appended to the query parameter as it stands.
                    var url = Cliente.Endereco + ", " + Cliente.Numero + " - " + Cliente.Bairro + " - " + Cliente.Cidade.Nome;
                    await Launcher.OpenAsync("https://waze.com/ul?q=" + url);
                }
                catch (Exception ex)
                {
                    await _dialogs.AlertAsync("Nenhum aplicativo de navegaçao foi encontrado");
                }
            }
        }

        private async void ExcluirCliente()
        {
            try
            {
                // Nothing is deleted unless the user confirms; a failure in the delete, the alert
                // or the navigation shows the same error alert.
                if (await _dialogs.ConfirmAsync("Tem certeza que deseja excluir esse cliente?", "", "Sim", "Não", default))
                {
                    _clientesService.Delete(Cliente.Id);
                    await _dialogs.AlertAsync("Cliente foi excluido");
                    // Going back makes Prism call OnNavigatedFrom with NavigationMode.Back, which
                    // hands the saved order to NovoPedido.
                    await _navigationService.GoBackAsync();
                }
            }
            catch (Exception e)
            {
                await _dialogs.AlertAsync("Não foi possível excluir esse cliente");
            }
        }

        private async void OpenTitulos()
        {
            await _routerService.TitulosCliente(Cliente.Titulos);
        }

        private async void OpenPedidos()
        {
            // The filter carries this client and a date window from midnight six months before
            // today up to the current time; the remaining arguments are passed as they stand.
            var filtroConsulta = new FiltroConsulta(true, DateTime.Today.AddMonths(-6), DateTime.Now, false, new DateTime(), new DateTime(), "", Cliente, false, "", true);
            await _routerService.ConsultaPedido(filtroConsulta);
        }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            // Without a "cliente" parameter, Cliente keeps its previous value, which is null on a
            // freshly created page.
            if (parameters.TryGetValue("cliente", out Clientes clientes))
            {
                Cliente = clientes;
            }
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);

            // Only back navigation restores the order; navigating forward to titles or orders
            // leaves the service's current order untouched.
            if (parameters.GetNavigationMode() == NavigationMode.Back)
            {
                _pedidosService.NovoPedido(_pedidoAtual);
            }
        }
    }
}
