/*
 * Pairs a Pedidos object with a boolean check flag.
 */
using VelmeLia.Core.Models;
using VelmeLia.Database.Collections;

namespace VelmeLia.Models
{
    public class PedidoSync
    {
        public Pedidos Pedido { get; set; }

        public bool IsCheck { get; set; }
    }
}
