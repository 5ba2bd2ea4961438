/*
 * Shows a client's three most recent orders from the local LiteDB store and opens a chosen one.
 * The constructor records the order service's current order before anything else runs. Initialize
 * then reads the client from the navigation parameters and loads that client's orders. Selecting
 * an item fetches the full order through the service and routes to its view. Leaving the page by
 * back navigation hands the recorded order to NovoPedido.
 */
using LiteDB;
using Prism.Common;
using Prism.Navigation;
using VelmeLia.Core.Services;
using VelmeLia.Database.Collections;
using VelmeLia.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace VelmeLia.ViewModels
{
    public class ConsultaUtimosPedidosPageViewModel : ViewModelBase
    {
        #region VARIÁVEIS    
        private PedidosService _pedidosService;
        private IRouterService _routerService;
        private LiteDatabase _db;
        private Pedidos _pedidoAtual;
        #endregion

        #region COMMANDS
        public ICommand SelecionaItemCommand { get; set; }
        #endregion

        #region PROPRIEDADES
        private IEnumerable<Pedidos> _pedidos;
        public IEnumerable<Pedidos> Pedidos
        {
            get => _pedidos;

            set => SetProperty(ref _pedidos, value);
        }

        private Clientes _cliente;

        public Clientes Cliente
        {
            get => _cliente;

            set => SetProperty(ref _cliente, value);
        }

        private Pedidos _pedidoSelecionado;
        public Pedidos PedidoSelecionado
        {
            get => _pedidoSelecionado;

            set => SetProperty(ref _pedidoSelecionado, value);
        }
        #endregion

        public ConsultaUtimosPedidosPageViewModel(
            PedidosService pedidosService,
            IRouterService routerService,
            LiteDatabase db)
        {
            _pedidosService = pedidosService;
            _routerService = routerService;

            SelecionaItemCommand = new Command(SelecionaItem);

            _db = db;

            // Read once here so OnNavigatedFrom can pass this same order back to the service when
            // the user leaves by going back.
            _pedidoAtual = pedidosService.Pedido;
        }

        private void CarregarPedidos(int idCliente)
        {
            // Skip 0 with limit int.MaxValue returns every order of the client; sorting and
            // trimming happen in memory afterwards.
            var pedidosCliente = _db.GetCollection<Pedidos>().Find(p => p.Cliente.Id == idCliente, 0, int.MaxValue);

            pedidosCliente = pedidosCliente.OrderByDescending(p => p.DataLancamento);

            // ToList fixes the result, so the bound list does not query again. With five orders it
            // holds the three latest by DataLancamento; with two, both.
            Pedidos = pedidosCliente.Take(3).ToList();
        }


        public override void Initialize(INavigationParameters parameters)
        {
            Cliente = parameters.GetValue<Clientes>("cliente");

            // Requires a "cliente" parameter, because its Id is read directly.
            CarregarPedidos(Cliente.Id);
        }

        private async void SelecionaItem()
        {
            if (PedidoSelecionado != null)
            {
                var pedido = await _pedidosService.Get(PedidoSelecionado.Id);

                await _routerService.VisualizarPedido(pedido);

                // Clearing the selection lets the same order be chosen again.
                PedidoSelecionado = null;
            }
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);

            // Only back navigation triggers this; forward navigation leaves the service unchanged.
            if (parameters.GetNavigationMode() == NavigationMode.Back)
            {
                _pedidosService.NovoPedido(_pedidoAtual);
            }
        }
    }
}
