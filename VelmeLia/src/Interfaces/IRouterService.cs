/*
 * Declares awaitable navigation targets for orders, clients, products, titles, sync and the
 * dashboard, so callers can await each transition.
 */
using VelmeLia.Core.Models;
using VelmeLia.Database.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelmeLia.Interfaces
{
    public interface IRouterService
    {
         Task NovoPedido();
         Task EditarPedido(Pedidos pedido);
         Task VisualizarPedido(Pedidos pedido);
         /// <summary>
         /// The null default lets callers invoke it without any filter.
         /// </summary>
         Task ConsultaPedido(FiltroConsulta filtro = null);
         Task CadastroCliente();
         Task ConfigurarVendas();
         Task TitulosCliente(List<Titulos> titulos);
         Task EscolheProduto();
         /// <summary>
         /// Takes no target and declares no return value beyond its Task.
         /// </summary>
         Task BackRouter();
         Task ConsultarClientes();
         Task ConsultarProdutos();
         Task VisualizarCliente(Clientes cliente);
         Task VisualizarProduto(Produtos produto);
         Task Sincronizacoes();
         Task Dashboard();
         Task UltimosPedidos(Clientes cliente);
    }
}
