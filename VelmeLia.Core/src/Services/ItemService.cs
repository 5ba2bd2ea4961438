/*
 * Wraps an Itens record and keeps its money fields in step as price, quantity, price table,
 * discount and surcharge change. Each setter writes to the wrapped item and calls Recalcula.
 * Recalcula rebuilds ValorTotal, ValorLiquido (Total), ValorOriginal and ValorUnitario, then fires
 * the callback registered with OnRecalcular. Table prices are box prices, and they are divided by
 * the box quantity to get PrecoUnitario. The constructor picks the price row for
 * AuthService.Empresa, so the company must be set before an item is built. Validate checks the
 * result against the company limits, and ToItem returns the same wrapped instance.
 */
using LiteDB;
using Newtonsoft.Json;
using VelmeLia.Core.Exceptions;
using VelmeLia.Database.Collections;
using System;

namespace VelmeLia.Core.Services
{
    public class ItemService
    {
        /// <summary>
        /// Shared item record; every setter and Recalcula write straight into it.
        /// </summary>
        private Itens _item;
        private Action _action;
        private double _precoUnitario;
        public Precos Preco { get; set; }
        /// <summary>
        /// Price of a single piece; Recalcula multiplies it back by QuantidadeCaixa, so 2.5 with a
        /// box of 4 gives a box price of 10.
        /// </summary>
        public double PrecoUnitario
        {
            get
            {
                return _precoUnitario;
            }
            set
            {
                _precoUnitario = value;
                Recalcula();
            }
        }
        public double Quantidade
        {
            get
            {
                return _item.Quantidade;
            }
            set
            {
                _item.Quantidade = value;
                Recalcula();
            }
        }
        public int TipoPreco
        {
            get
            {
                return _item.TabelaEscolhida;
            }
            set
            {
                _item.TabelaEscolhida = value;
                // A new table reloads the price from that table and divides it by the box quantity
                // before the totals are rebuilt.
                CalculaPrecoUnitario(PrecoItem());
                Recalcula();
            }
        }
        public TipoValor TipoDesc
        {
            get
            {
                return _item.TipoDesconto;
            }
            set
            {
                _item.TipoDesconto = value;
                Recalcula();
            }
        }
        public TipoValor TipoAcresc
        {
            get
            {
                return _item.TipoAcrescimo;
            }
            set
            {
                _item.TipoAcrescimo = value;
                Recalcula();
            }
        }
        public double Acrescimo
        {
            get
            {
                return _item.Acrescimo;
            }
            set
            {
                _item.Acrescimo = value;
                Recalcula();
            }
        }
        public double Desconto
        {
            get
            {
                return _item.Desconto;
            }
            set
            {
                _item.Desconto = value;
                Recalcula();
            }
        }
        public double DescontoPromo
        {
            get
            {
                return _item.DescontoPromo;
            }
            set
            {
                _item.DescontoPromo = value;
                // Only this setter passes true, so the promotional percentage reaches Total only
                // here; a later Recalcula from any other setter uses the default false and leaves
                // it out.
                Recalcula(true);
            }
        }
        public int IdPromocao
        {
            get
            {
                return _item.IdPromocao;
            }
            set
            {
                // Stores the promotion id only; nothing is recalculated.
                _item.IdPromocao = value;                
            }
        }
        public double QuantidadeCaixa
        {
            get
            {
                // A zero box quantity counts as 1, which keeps PrecoUnitarioItem and Recalcula
                // from dividing or multiplying by zero.
                if (_item.Produto.QtdCaixa != 0)
                {
                    return _item.Produto.QtdCaixa;
                }
                return 1;
            }
        }
        public double Total
        {
            get
            {
                return _item.ValorLiquido;
            }
            set
            {
                _item.ValorLiquido = value;
            }
        }
        public ItemService(Itens item)
        {
            _item = item;
            // If no price row matches the logged company, Preco stays null and PrecoPadrao yields
            // 0.
            Preco = item.Produto.Precos.Find(i => i.Empresa.Id == AuthService.Empresa.Id);
            double precoUnitario = 0;
            // A nonzero stored ValorUnitario is the box price written by an earlier Recalcula, so
            // it is divided by the box quantity again: 10 with a box of 4 gives 2.5, and Recalcula
            // stores 10 back.
            if (item.ValorUnitario != 0)
            {
                precoUnitario = item.ValorUnitario;
            } else
            {
                precoUnitario = PrecoItem();
            }
            CalculaPrecoUnitario(precoUnitario);
            // The promotional discount is not applied while the item is being built.
            Recalcula(false);

        }
        public double PrecoItem()
        {
            return PrecoPadrao();
        }
        /// <summary>
        /// TipoPreco 0 to 3 selects PrecoVenda, TabelaA, TabelaB or TabelaC; any other value, or a
        /// missing price row, gives 0.
        /// </summary>
        public double PrecoPadrao()
        {
            double res = 0;
            if (Preco != null)
            {
                if (TipoPreco == 0)
                {
                    res = Preco.PrecoVenda;
                }
                else if (TipoPreco == 1)
                {
                    res = Preco.TabelaA;
                }
                else if (TipoPreco == 2)
                {
                    res = Preco.TabelaB;
                }
                else if (TipoPreco == 3)
                {
                    res = Preco.TabelaC;
                }
            }
            return res;
        }
        public Itens ToItem()
        {
            return _item;
        }
        public void CalculaPrecoUnitario(double precoCaixa)
        {
            PrecoUnitario = PrecoUnitarioItem(precoCaixa);
        }
        public void OnRecalcular(Action action)
        {
            _action = action;
        }
        /// <summary>
        /// A box price of 12 with a box of 4 gives 3.
        /// </summary>
        public double PrecoUnitarioItem(double preco)
        {
            return (preco / QuantidadeCaixa);
        }
        public void Recalcula(bool CalculaPromo = false)
        {
            // Example: unit 2.5 and box 4 give a box price of 10; quantity 3 gives ValorTotal 30;
            // a 10% promo gives 27; a 5% surcharge gives 28.35; a discount of 2 by value gives
            // Total 26.35.
            double total = PrecoUnitario * QuantidadeCaixa;
            double res = total;
            res *= Quantidade;
            // ValorTotal holds the gross amount, before promo, surcharge and discount.
            _item.ValorTotal = res;
            if (CalculaPromo)
            {
                res = res - (DescontoPromo * res / 100);
            }
            // Percentages apply to the running amount, so the surcharge is taken after the promo,
            // and the discount after the surcharge.
            if (TipoAcresc == TipoValor.Valor)
            {
                res += Acrescimo;
            } else
            {
                res += (Acrescimo * res / 100);
            }
            if (TipoDesc == TipoValor.Valor)
            {
                res -= Desconto;
            } else
            {
                res -= (Desconto * res / 100);
            }
            Total = res;
            // ValorOriginal holds the table box price for the current TipoPreco, and ValorUnitario
            // holds the box price in use, not the per-piece price.
            _item.ValorOriginal = PrecoPadrao();
            _item.ValorUnitario = total;
            // The callback runs only after all item fields are updated.
            if (_action != null)
            {
                _action.Invoke();
            }
        }
        public void Validate()
        {
            // The bounds come from the table price for the current TipoPreco. With price 10,
            // quantity 3, DescontoMaximo 10 and AcrescimoMaximo 5, Total must stay between 27 and
            // 31.5.
            double precoPadrao = PrecoPadrao();
            double precoUnitario = PrecoUnitario * QuantidadeCaixa;
            double max_desc = (precoPadrao * Quantidade) * AuthService.Empresa.DescontoMaximo / 100;
            double valorTotal_desc = (precoPadrao * Quantidade) - max_desc;
            double max_acres = (precoPadrao * Quantidade) * AuthService.Empresa.AcrescimoMaximo / 100;
            double valorTotal_acres = (precoPadrao * Quantidade) + max_acres;
            // The stock balance is read before any check, even when stock control is off.
            double estoque = _item.Produto.GetSaldo(AuthService.Empresa.IsSaldoGeral, AuthService.Empresa.Id);
            if (Quantidade <= 0)
            {
                throw new ValidateException("A quantidade do item não pode ser 0");
            }
            // The box price must be positive and at most 999999.99.
            if (precoUnitario <= 0 || precoUnitario > 999999.99)
            {
                throw new ValidateException("O preço do item não pode ser 0");
            }
            if (!_item.Produto.IsAtivo)
            {
                throw new ValidateException("Esse produto está inativo");
            }
            if (AuthService.Empresa.ValidaMaximoDesconto && Total < valorTotal_desc)
            {
                throw new ValidateException($"O desconto desse item está abaixo do permitido de {AuthService.Empresa.DescontoMaximo}%");
            }
            if (AuthService.Empresa.ValidaMaximoAcrescimo && Total > valorTotal_acres)
            {
                throw new ValidateException($"O acréscimo desse item está acima do permitido de {AuthService.Empresa.AcrescimoMaximo}%");
            }
            if (AuthService.Empresa.IsControlaEstoque && estoque < Quantidade)
            {
                throw new ValidateException($"A quantidade vendida maior que a quantidade de estoque atual {estoque}");
            }
        }
    }
}
