/*
 * Shows the orders that match a filter passed in navigation parameters, together with the client's
 * name, and opens a chosen order for viewing. Selecting an order hands it to NovoPedidoService
 * before navigating, so the view page reads it from that service rather than from parameters.
 */
using Prism.Navigation;
using VelmeLia.Core.Models;
using VelmeLia.Database.Collections;
using VelmeLia.Database.Models;
using VelmeLia.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace VelmeLia.ViewModels
{
    public class PedidosGrupoPageViewModel : ViewModelBase
    {
        PedidosService _pedidosService;
        NovoPedidoService _novoPedidoService;

        public ICommand SelecionaPedidoCommand { get; set; }

        string _cliente;
        public string Cliente
        {
            get => _cliente;
            set => SetProperty(ref _cliente, value);
        }

        List<NovoPedido> _pedidos;
        public List<NovoPedido> Pedidos
        {
            get => _pedidos;
            set => SetProperty(ref _pedidos, value);
        }

        public PedidosGrupoPageViewModel(
            INavigationService navigationService,
            PedidosService pedidosService,
            NovoPedidoService novoPedidoService
            ) : base(navigationService)
        {
            _pedidosService = pedidosService;
            _novoPedidoService = novoPedidoService;

            SelecionaPedidoCommand = new Command(SelecionaPedido);
        }

        /// <summary>
        /// The command parameter is cast directly, so it must be a
        /// VelmeLia.Database.Collections.Pedidos; any other type throws InvalidCastException.
        /// </summary>
        private async void SelecionaPedido(object pedido)
        {
            var pedidoSelecionado = (VelmeLia.Database.Collections.Pedidos)pedido;
            _novoPedidoService.NovoPedido(pedidoSelecionado);
            await NavigationService.NavigateAsync("VisualizarPedidoPage");
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            // Without a "filtro" parameter nothing is loaded, and both Pedidos and Cliente stay
            // unset.
            if (parameters["filtro"] != null)
            {
                var filtro = parameters.GetValue<FiltroConsulta>("filtro");

                Pedidos = await _pedidosService.GetPedidosWithFilter(filtro);
                // Set only after the query returns, and it requires the filter to carry a client.
                Cliente = filtro.Cliente.Nome;
            }
        }
    }
}
