/*
 * Order aggregate whose constructor creates an empty Clientes, FormaPagamento, Vendedores,
 * Empresas and item list, so a new order has no null parts until a setter assigns one.
 */
using System.Collections.Generic;

using VelmeLia.Database.Collections;

namespace VelmeLia.Core.Models
{
    public class Pedido
    {
        #region Constructor

        public Pedido()
        {
            Cliente = new Clientes();
            FormaPagamento = new FormaPagamento();
            Vendedor = new Vendedores();
            Empresa = new Empresas();
            Itens = new List<Itens>();
        }

        #endregion Constructor

        #region Properties

        public Clientes Cliente { get; set; }

        public FormaPagamento FormaPagamento { get; set; }

        public Vendedores Vendedor { get; set; }

        public Empresas Empresa { get; set; }

        /// <summary>
        /// Computed on each read from Itens.Count, so it counts list entries and throws once Itens
        /// is set to null.
        /// </summary>
        public int QuantidadeItens => Itens.Count;

        /// <summary>
        /// Set independently of Itens; nothing here recalculates it when items change.
        /// </summary>
        public double ValorTotal { get; set; }

        public List<Itens> Itens { get; set; }

        #endregion Properties
    }
}
