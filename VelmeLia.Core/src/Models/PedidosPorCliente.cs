/*
 * Flat row of one customer's order data: ids, names, money values, counts, dates and text fields,
 * all set by the caller with no logic here. QtdPedidos and QtdClientes are doubles while
 * QtdProdutos is an int.
 */
using System;
using System.Collections.Generic;

namespace VelmeLia.Core.Models
{
    public class PedidosPorCliente
    {
        public int IdCliente { get; set; }
        public int IdPedido { get; set; }
        public string NomeCliente { get; set; }
        public string Fantasia { get; set; }
        public string Comanda { get; set; }
        public double ValorTotal { get; set; }
        public double ValorOriginal { get; set; }
        public double CreditoDebito { get; set; }
        public double QtdPedidos { get; set; }
        public double QtdClientes { get; set; }
        public IEnumerable<int> ProductsIds { get; set; }
        public int QtdProdutos { get; set; }
        public DateTime Data { get; set; }
        public DateTime DataFaturado { get; set; }
        public string Bonificacao { get; set; }
        public string FormaPagamento { get; set; }
        public string Observacao { get; set; }
    }
}
