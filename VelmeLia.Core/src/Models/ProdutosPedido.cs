/*
 * Wraps a Produtos for use in an order, working out a per-unit price for the signed-in company and
 * a status color from two flags set by the caller.
 */
using VelmeLia.Core.Services;
using VelmeLia.Database.Collections;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace VelmeLia.Core.Models
{
    public class ProdutosPedido
    {
        #region Constructor

        public ProdutosPedido() { }

        public ProdutosPedido(Produtos produtos)
        {
            Produto = produtos;
        }

        #endregion Constructor

        #region Propertys

        public Produtos Produto { get; set; }
        
        /// <summary>
        /// Runs the lookup on every read: the first price whose Empresa.Id equals
        /// AuthService.Empresa.Id, or null when none matches.
        /// </summary>
        public Precos Preco => Produto.Precos.Find(p => p.Empresa.Id == AuthService.Empresa.Id);
        

        /// <summary>
        /// A PrecoVenda of 24.0 with QtdCaixa 12 gives 2.0; a QtdCaixa of 0 or less returns
        /// PrecoVenda unchanged, and no matching price gives 0.0.
        /// </summary>
        public double PrecoUnitario
        {
            get
            {
                if (Preco is null) return 0.0;
                return Produto.QtdCaixa > 0
                    ? Preco.PrecoVenda / Produto.QtdCaixa
                    : Preco.PrecoVenda;
            }
        }

        public bool IsProdutoAdicionado { get; set; }

        public bool IsProdutoComprado { get; set; }

        public bool IsProdutoVendidoMes { get; set; }

        public IEnumerable<ProductsBuyed> UltimasCompras { get; set; }

        public double LastPrice { get; set; }

        public DateTime LastOrder { get; set; }

        /// <summary>
        /// Depends only on IsItemVendido and IsProdutoCompradoMes: not sold gives Yellow whatever
        /// the other flag says, sold and bought this month gives Green, and sold otherwise gives
        /// Transparent.
        /// </summary>
        public Color StatusColor
        {
            get
            {
                if (IsItemVendido)
                {
                    if (IsProdutoCompradoMes)
                        return Color.Green;

                    return Color.Transparent;
                }
                
                return Color.Yellow;
            }
        }

        public bool IsProdutoCompradoMes { get; set; }

        public bool IsItemVendido { get; set; }

        #endregion Propertys
    }
}
