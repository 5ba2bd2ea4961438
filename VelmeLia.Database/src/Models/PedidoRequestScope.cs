/*
 * Wraps a list of orders as the vtPedidos payload, converting each one through PedidoRequest in
 * the same order. A null list throws.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using VelmeLia.Database.Collections;

namespace VelmeLia.Database.Models
{
    public class PedidoRequestScope
    {
        public PedidoRequestScope(IList<Pedidos> pedidos)
        {
            Pedidos = pedidos.Select(p => new PedidoRequest(p)).ToList();
        }

        [JsonProperty("vtPedidos")]
        public IList<PedidoRequest> Pedidos { get; set; }
    }
}
