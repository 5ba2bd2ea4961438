/*
 * Request body for a list of orders. Newtonsoft serializes Pedidos under the JSON key vtPedidos.
 */
using Newtonsoft.Json;
using VelmeLia.Database.Models;
using System.Collections.Generic;

namespace VelmeLia.Models
{
    public class PedidoRequest
    {
        /// <summary>
        /// Leaves Pedidos null until it is assigned.
        /// </summary>
        public PedidoRequest()
        {

        }

        public PedidoRequest(IList<NovoPedido> pedidos)
        {
            Pedidos = pedidos;
        }

        [JsonProperty("vtPedidos")]
        public IList<NovoPedido> Pedidos { get; set; }
    }
}
