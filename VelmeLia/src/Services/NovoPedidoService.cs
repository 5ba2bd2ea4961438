/*
 * Holds the state of one sales order while it is built or edited, then packs it into a Pedidos. A
 * caller starts with NovoPedido, either blank (seller and company from AuthService, dates set to
 * now) or loaded from an existing order. It then sets customer, company, items and payment method,
 * with the Adicionar methods throwing ValidateExceptions on bad input, and finishes with
 * ToNovoPedido. The list and objects stay null until LimparPedido or NovoPedido runs, so one of
 * them must come first.
 */
using VelmeLia.Database.Collections;
using VelmeLia.Exceptions;
using VelmeLia.Core.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelmeLia.Services
{
    public class NovoPedidoService
    {
        /// <summary>
        /// This is zero for a new order; when editing it keeps the loaded order's Id, so
        /// ToNovoPedido returns the same Id.
        /// </summary>
        private int _idPedido { get; set; }

        private Clientes _cliente { get; set; }

        private List<Itens> _itens { get; set; }

        private FormaPagamento _condPagamento { get; set; }

        private Core.Models.Databases.Vendedor _vendedor { get; set; }

        private Empresas _empresa { get; set; }

        public string Observacao { get; set; }

        public DateTime DataEntrega { get; set; }

        private DateTime _dataLancamento { get; set; }

        public NovoPedidoService()
        {
        }

        /// <summary>
        /// Resets customer, items, payment method, id, notes and delivery date, but leaves seller,
        /// company and launch date as they were.
        /// </summary>
        public void LimparPedido()
        {
            _cliente = new Clientes();
            _itens = new List<Itens>();
            _condPagamento = new FormaPagamento();
            _idPedido = 0;
            Observacao = "";
            DataEntrega = DateTime.Now;
        }

        public void NovoPedido()
        {
            LimparPedido();
            _vendedor = AuthService.Usuario;
            _empresa = AuthService.Empresa;
            _dataLancamento = DateTime.Now;
            DataEntrega = DateTime.Now;
        }

        public void NovoPedido(Pedidos pedido)
        {
            LimparPedido();
            // Everything, including launch date and company, comes from the stored order; only the
            // seller comes from the current user.
            _idPedido = pedido.Id;
            _cliente = pedido.Cliente;
            _itens = pedido.Itens.ToList();
            _condPagamento = pedido.FormaPagamento;
            _dataLancamento = pedido.DataLancamento;
            DataEntrega = pedido.DataEntrega;
            Observacao = pedido.Observacao;
            _empresa = pedido.Empresa;
            _vendedor = AuthService.Usuario;
        }

        public void AdicionarCliente(Clientes cliente)
        {
            if (cliente == null)
                throw new ValidateExceptions("Nenhum cliente foi selecionado");

            if (cliente.Id == 0)
                throw new ValidateExceptions($"O cliente selecionado é inválido");

            _cliente = cliente;
        }

        public void AdicionarEmpresa(Empresas empresa)
        {
            if (empresa == null)
                throw new ValidateExceptions("Nenhuma empresa foi selecionada");

            if (empresa.Id == 0)
                throw new ValidateExceptions($"A empresa selecionada é inválida");

            _empresa = empresa;
        }

        public Empresas GetEmpresa()
        {
            return _empresa;
        }

        public void EditarItem(Itens item)
        {
            // Finds the entry using the == comparison of Itens and puts the argument in its place;
            // if nothing matches, the list is unchanged and ValidateExceptions is thrown.
            var index = _itens.FindIndex(i => i == item);

            if (index > -1)
            {
                _itens[index] = item;
            }
            else
            {
                throw new ValidateExceptions("Item não encontrado");
            }
        }

        public void AdicionarItem(Itens item)
        {
            if (item == null)
                throw new ValidateExceptions("Item inválido");

            if (item.Produto == null || item.Produto.Id == 0)
                throw new ValidateExceptions("Item sem produto");

            if (item.Quantidade <= 0)
                throw new ValidateExceptions("Quantidade do item não pode ser menor ou igual a 0");

            // A unit price of exactly 0 or exactly 999999.99 is rejected with the same message.
            if (item.ValorUnitario == 0 || item.ValorUnitario == 999999.99)
                throw new ValidateExceptions("O valor do item não pode ser igual a 0");

            if (!item.Produto.IsAtivo)
            {
                throw new ValidateExceptions("Esse produto está inativo");
            }

            _itens.Add(item);
        }

        public void AdicionarItem(IEnumerable<Itens> itens)
        {
            if (itens == null)
                throw new ValidateExceptions($"Item inválido");

            // Items are added one by one, so if the third of five fails, the first two stay in the
            // order and the rest are skipped.
            foreach (var item in itens)
            {
                AdicionarItem(item);
            }
        }

        public void AdicionarCondPagamento(FormaPagamento condPagamento)
        {
            // Stored without any check, so null is accepted.
            _condPagamento = condPagamento;
        }

        public void ApagarItem(Itens item)
        {
            if (item == null)
                throw new ValidateExceptions($"Item inválido");

            _itens?.Remove(item);
        }

        public void ApagarItem(int itemId)
        {
            // The argument is a list position, not an item's Id; a position past the end makes
            // RemoveAt throw ArgumentOutOfRangeException.
            if (itemId < 0)
                throw new ValidateExceptions($"Index do item inválido");

            _itens?.RemoveAt(itemId);
        }

        public FormaPagamento GetCondicaoPagamento()
        {
            return _condPagamento;
        }

        public Clientes GetCliente()
        {
            return _cliente;
        }

        public List<Itens> GetItens()
        {
            // Returns a new list, so adding or removing on it leaves the order untouched, though
            // the Itens objects are shared.
            return _itens?.ToList();
        }

        public double CalculaTotal()
        {
            if (_itens != null)
                return _itens.Sum(i => i.ValorTotal);

            return 0;
        }

        public double CalculaTotalOriginal()
        {
            // Sums ValorOriginal times Quantidade: an item at 10 with quantity 3 plus one at 5
            // with quantity 2 gives 30 + 10 = 40.
            if (_itens != null)
                return _itens.Sum(i => i.ValorOriginal * i.Quantidade);

            return 0;
        }

        public Pedidos ToNovoPedido()
        {
            // Unlike GetItens, this hands over the internal item list itself rather than a copy.
            return new Pedidos()
            {
                Id = _idPedido,
                Cliente = _cliente,
                Itens = _itens,
                FormaPagamento = _condPagamento,
                DataLancamento = _dataLancamento,
                DataEntrega = DataEntrega,
                Observacao = Observacao,
                Empresa = _empresa
            };
        }
    }
}
