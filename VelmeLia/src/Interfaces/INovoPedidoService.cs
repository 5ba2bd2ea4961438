/*
 * Declares operations to clear or start an order, attach a Cliente and a FormaPagamento, read the
 * Cliente back, and add or remove ItemPedido entries by object or by integer id.
 */
using VelmeLia.Database.Models;

namespace VelmeLia.Interfaces
{
    public interface INovoPedidoService
    {
        void LimparPedido();
        void NovoPedido();
        void AdicionarCliente(Cliente cliente);
        void AdicionarCondPagamento(FormaPagamento condPagamento);

        void AdicionarItem(ItemPedido item);
        void ApagarItem(ItemPedido item);
        void ApagarItem(int itemId);
        Cliente GetCliente();
       

    }
}
