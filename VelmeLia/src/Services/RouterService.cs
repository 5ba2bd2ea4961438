/*
 * Wraps Prism's INavigationService behind named methods, each pushing one page by its registered
 * name. Some methods pass a model in NavigationParameters under a fixed key that the receiving
 * page must read by the same name. The order-related methods first load the shared PedidosService
 * with a new or given order, then navigate. Every method returns the navigation Task without
 * awaiting it, which leaves completion and failures to the caller.
 */
using Prism.Navigation;
using VelmeLia.Core.Models;
using VelmeLia.Core.Services;
using VelmeLia.Database.Collections;
using VelmeLia.Interfaces;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelmeLia.Services
{
    public class RouterService : IRouterService
    {
        INavigationService _navigationService;
        /// <summary>
        /// Shared order state that NovoPedido, EditarPedido and VisualizarPedido set before
        /// navigating.
        /// </summary>
        Core.Services.PedidosService _pedidosService;

        public RouterService(INavigationService navigationService,
            Core.Services.PedidosService pedidosService)
        {
            _navigationService = navigationService;
            _pedidosService = pedidosService;
        }

        public Task NovoPedido()
        {
            // Runs synchronously before navigation starts, so the service already holds the fresh
            // order when the page is pushed.
            _pedidosService.NovoPedido();
            return _navigationService.NavigateAsync("EscolheClientePage");
        }

        public Task BackRouter()
        {
            return _navigationService.GoBackAsync();
        }

        public Task TitulosCliente(List<Titulos> titulos)
        {
            var navegaParams = new NavigationParameters();
            // The receiving page must read the list under the key "data".
            navegaParams.Add("data", titulos);
            return _navigationService.NavigateAsync("ClienteTitulosPage", navegaParams);
        }

        public Task EscolheProduto()
        {
            return _navigationService.NavigateAsync("EscolheProdutoPage");
        }

        public Task EditarPedido(Pedidos pedido)
        {
            // Same service call as VisualizarPedido; only the destination page differs.
            _pedidosService.NovoPedido(pedido);

            return _navigationService.NavigateAsync("ResumoPedidoPage");
        }

        public Task VisualizarPedido(Pedidos pedido)
        {
            _pedidosService.NovoPedido(pedido);

            return _navigationService.NavigateAsync("VisualizarPedidoPage");
        }

        public Task ConsultaPedido(FiltroConsulta filtro=null)
        {

            NavigationParameters nagParams = new NavigationParameters();
            // With no filter the page is pushed with empty parameters, so the receiver must handle
            // an absent "filtro" key.
            if (filtro != null)
                nagParams.Add("filtro", filtro);

            return _navigationService.NavigateAsync("ConsultasPedidoPage", nagParams);
        }

        public Task CadastroCliente()
        {
            return _navigationService.NavigateAsync("CadastroClientePage");
        }

        public Task ConfigurarVendas()
        {
            return _navigationService.NavigateAsync("ConfigurarVendasPage");
        }

        public Task ConsultarClientes()
        {
            return _navigationService.NavigateAsync("ConsultaClientePage");
        }

        public Task VisualizarCliente(Clientes cliente)
        {
            NavigationParameters navegaParams = new NavigationParameters();
            navegaParams.Add("cliente", cliente);

            return _navigationService.NavigateAsync("VisualizarClientePage", navegaParams); ;
        }

        public Task VisualizarProduto(Produtos produto)
        {
            NavigationParameters navegaParams = new NavigationParameters();
            navegaParams.Add("produto", produto);

            return _navigationService.NavigateAsync("VisualizarProdutoPage", navegaParams);
        }

        public Task ConsultarProdutos()
        {
            return _navigationService.NavigateAsync("ConsultaProdutosPage");
        }

        public Task Sincronizacoes()
        {
            return _navigationService.NavigateAsync("SincronizacaoPage");
        }

        public Task Dashboard()
        {
            return _navigationService.NavigateAsync("DashboardPage");
        }

        public Task UltimosPedidos(Clientes cliente)
        {
            NavigationParameters navegaParams = new NavigationParameters();
            // Uses the same "cliente" key as VisualizarCliente.
            navegaParams.Add("cliente", cliente);

            return _navigationService.NavigateAsync("ConsultaUtimosPedidosPage", navegaParams);
        }
    }
}
