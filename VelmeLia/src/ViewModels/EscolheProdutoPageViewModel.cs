/*
 * Lets the user review and change the products of the order held in the shared PedidosService. The
 * bound Itens list is rebuilt from Pedido.Itens every time the page is shown, with each item
 * priced against the client's active promotions. Deletions and edits are applied to both lists at
 * the same index. Adding a product opens AdicionarProdutoPage, and the result comes back through
 * OnNavigatedTo. Total is recomputed from the bound list after each change, and going on to
 * payment or closing the page needs at least one item.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Acr.UserDialogs;
using ImTools;
using Prism.Navigation;
using VelmeLia.Core.Models;
using VelmeLia.Core.Services;
using VelmeLia.Core.Services.Interfaces;
using VelmeLia.Database;
using VelmeLia.Database.Collections;
using VelmeLia.Helpers;
using VelmeLia.Interfaces;
using VelmeLia.Services;
using PedidosService = VelmeLia.Core.Services.PedidosService;
using Xamarin.Forms;

namespace VelmeLia.ViewModels
{
    public class EscolheProdutoPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Bound list of the order's items, kept in the same order as Pedido.Itens; Apagar and
        /// Editar rely on the two lists having matching indexes.
        /// </summary>
        private ObservableCollection<Itens> _itens;
        private double _total;
        private bool _isNewPedido;
        private bool _isEditPedido;
        private NovoPedidoService _novoPedidoService;
        private IPromocaoService _promocaoService;
        private IUserDialogs _dialogs;
        private PedidosService _pedidosService;
        private IRouterService _routerService;
        private bool _mode;
        /// <summary>
        /// Set when navigation to AdicionarProdutoPage starts and cleared in OnNavigatedTo, so
        /// repeated taps before the page opens start only one navigation.
        /// </summary>
        private bool _onNavigation = false;

        #region "Commands"
        public ICommand AdicionarProdutoCommand { get; set; }
        #endregion

        #region "Properties"

        public ObservableCollection<Itens> Itens { get => _itens; set => SetProperty(ref _itens, value); }
        public double Total { get => _total; set => SetProperty(ref _total, value); }
        public bool IsNewPedido { get => _isNewPedido; set => SetProperty(ref _isNewPedido, value); }
        /// <summary>
        /// IsEditPedido keeps its last value when a navigation carries no "isEdit" parameter, and
        /// OnNavigatedTo always sets IsNewPedido to its opposite.
        /// </summary>
        public bool IsEditPedido { get => _isEditPedido; set => SetProperty(ref _isEditPedido, value); }
        public ICommand ApagarCommand { get; set; }
        public ICommand FecharCommand { get; }
        public ICommand EditarCommand { get; }
        public ICommand IrFormaPagamentoCommand { get; set; }
        public ICommand AbrirPromocoesCommand { get; set; }

        #endregion
        public EscolheProdutoPageViewModel(INavigationService navigationService, NovoPedidoService novoPedidoService, IPromocaoService promocaoService, IUserDialogs dialogs, PedidosService pedidosService, IRouterService routerService) : base(navigationService)
        {
            Title = "Escolha o Produto";
            _novoPedidoService = novoPedidoService;
            _promocaoService = promocaoService;
            _dialogs = dialogs;
            _pedidosService = pedidosService;
            _routerService = routerService;
            AdicionarProdutoCommand = new Command(() => AdicionarProduto());
            ApagarCommand = new Command<object>((item) => Apagar(item));
            EditarCommand = new Command(Editar);
            FecharCommand = new Command(Fechar);
            IrFormaPagamentoCommand = new Command(IrFormaPagamento);
            Itens = new ObservableCollection<Itens>();
            AbrirPromocoesCommand = new Command(() => AbrirPromocoes());
        }

        /// <summary>
        /// Goes back through the router only when the order has items; with an empty list it shows
        /// a warning and the page stays open.
        /// </summary>
        private async void Fechar(object obj)
        {
            if (CanIrFormaPagamento())
            {
                await _routerService.BackRouter();
            }
            else
            {
                await _dialogs.AlertAsync("Nenhum produto foi adicionado", "Aviso", "Fechar");
            }
        }

        public async void AdicionarProduto()
        {
            if (!_onNavigation)
            {
                _onNavigation = true;
                var param = new NavigationParameters();
                // Passes the order's own item list to the product picker, not the bound copy.
                param.Add("itens", _pedidosService.Pedido.Itens);
                await NavigationService.NavigateAsync("AdicionarProdutoPage", param, useModalNavigation: false, animated: true);
            }
        }

        private void AbrirPromocoes()
        {
            var param = new NavigationParameters();
            // Only the client id is passed, so the promotion page receives no item or payment
            // data.
            param.Add("cliente", _pedidosService.Pedido.Cliente.Id);
            NavigationService.NavigateAsync("PromocaoPage", param);
        }

        public bool CanIrFormaPagamento()
        {
            // True when at least one item is listed; an empty list blocks both payment and
            // closing.
            return Itens.Count > 0;
        }

        public async void IrFormaPagamento()
        {
            if (CanIrFormaPagamento())
            {
                await NavigationService.NavigateAsync("EscolheCondicaoPagamentoPage");
            }
            else
            {
                await _dialogs.AlertAsync("Nenhum produto foi adicionado", "Aviso", "Fechar");

            }
        }

        /// <summary>
        /// Makes the same navigation as IrFormaPagamento but skips the empty-list check.
        /// </summary>
        public async void SalvarPedido()
        {
            await NavigationService.NavigateAsync("EscolheCondicaoPagamentoPage");
        }

        /// <summary>
        /// Removes the item from the bound list and from the order, then recalculates the total;
        /// the argument must be an Itens or the cast throws.
        /// </summary>
        public void Apagar(object item)
        {
            var itemSelecionado = (Itens)item;
            Itens.Remove(itemSelecionado);
            _pedidosService.ExcluirItem(itemSelecionado);
            CalculaTotal();
        }

        /// <summary>
        /// Opens the item dialog with this client's recent purchases of the product, then reprices
        /// the returned item against active promotions and writes it back at its original position.
        /// </summary>
        private async void Editar(object item)
        {
            var itemSelecionado = (Itens)item;
            // Keeps at most two earlier sales of the same product, in the order that
            // ProdutosVendidosCliente returns them.
            var itemInfo = _pedidosService.ProdutosVendidosCliente().FindAll(id => id.ProductId == itemSelecionado.Produto.Id).Take(2).ToList();

            // The index is read before the dialog opens, so the result replaces the same position
            // in both the bound list and the order.
            var index = Itens.IndexOf(itemSelecionado);
            var response = await DialogsHelper.ItemOption(itemSelecionado, new ProdutosPedido { UltimasCompras = itemInfo });
            // Any other response, such as a dismissed dialog, leaves the item and the total
            // unchanged.
            if (response is Itens ret)
            {
                Itens itemEditado = null;

                var promoList = _promocaoService.PromocoesAtivas(_pedidosService.Pedido.Cliente.Id, _pedidosService.Pedido.FormaPagamento.Id).ToList();
                // The loop does not stop at the first match, so when several promotions qualify,
                // the last one in the list is the one applied.
                foreach (var promocao in promoList)
                {
                    // Only promotions with no payment-method restriction are considered here.
                    if (promocao.FormasPagamentos.Count == 0)
                    {
                        var promoItem = promocao.Itens.FindFirst(i => i.Id == ret.Produto.Id);
                        if (promoItem != null)
                        {
                            // Normal promotions apply at any quantity, while Quantidade promotions
                            // need the item quantity to reach the promotion's minimum; for
                            // example, a minimum of 10 applies at 10 or 12 but not at 8.
                            if (Promocao.ConvertPromocaoTipo(promocao.Tipo) == ePromocaoTipo.Normal || (Promocao.ConvertPromocaoTipo(promocao.Tipo) == ePromocaoTipo.Quantidade && promoItem.Quantitdade <= ret.Quantidade))
                            {
                                var itemPromoService = new ItemService(item: ret) { IdPromocao = promoItem.Id, DescontoPromo = promoItem.Desconto };
                                itemPromoService.Recalcula(true);
                                itemEditado = itemPromoService.ToItem();
                            }
                        }
                    }
                }

                // When no promotion qualifies, the item is recalculated with the promotion id and
                // discount set to zero, which drops any promotion it had before.
                if (itemEditado == null)
                {
                    var itemService = new ItemService(item: ret) { IdPromocao = 0, DescontoPromo = 0 };
                    itemService.Recalcula(true);
                    itemEditado = itemService.ToItem();
                }

                Itens[index] = itemEditado;
                _pedidosService.EditarItem(index, itemEditado);

                CalculaTotal();
            }
        }

        /// <summary>
        /// Rebuilds the bound list whenever the page is shown, including the return from
        /// AdicionarProdutoPage, so items added there appear with promotion pricing.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            _onNavigation = false;
            var retorno = new System.Collections.Generic.List<Itens>();
            // Every order item is recalculated in place before promotions are evaluated.
            _pedidosService.Pedido.Itens.ForEach((p) => { new ItemService(p).Recalcula(false); });

            var itens = _pedidosService.Pedido.Itens.ToList();
            var promoList = _promocaoService.PromocoesAtivas(_pedidosService.Pedido.Cliente.Id, _pedidosService.Pedido.FormaPagamento.Id).ToList();

            foreach (var item in itens)
            {
                Itens itemPromo = null;
                foreach (var promocao in promoList)
                {
                    if (promocao.FormasPagamentos.Count == 0)
                    {
                        var promoItem = promocao.Itens.FindFirst(i => i.Id == item.Produto.Id);
                        if (promoItem != null)
                        {
                            // This uses the same rule as Editar: an item with quantity 5 gets a
                            // Quantidade promotion with minimum 5 but not one with minimum 6.
                            if (Promocao.ConvertPromocaoTipo(promocao.Tipo) == ePromocaoTipo.Normal || (Promocao.ConvertPromocaoTipo(promocao.Tipo) == ePromocaoTipo.Quantidade && promoItem.Quantitdade <= item.Quantidade))
                            {
                                var itemPromoService = new ItemService(item) { IdPromocao = promoItem.Id, DescontoPromo = promoItem.Desconto };
                                itemPromoService.Recalcula(true);
                                itemPromo = itemPromoService.ToItem();
                            }
                        }
                    }
                }

                if (itemPromo == null)
                {
                    var itemService = new ItemService(item) { IdPromocao = 0, DescontoPromo = 0 };
                    itemService.Recalcula(true);
                    itemPromo = itemService.ToItem();
                }
                retorno.Add(itemPromo);
            }
            // A new collection is assigned rather than filled, so the view rebinds to the repriced
            // items.
            Itens = new ObservableCollection<Itens>(retorno);

            CalculaTotal();

            // The parameter is read only when it is present; otherwise the previous edit state
            // stays.
            if (parameters["isEdit"] != null)
                IsEditPedido = (bool)parameters["isEdit"];

            IsNewPedido = !IsEditPedido;
        }

        private void CalculaTotal()
        {
            // Sums the net value of each listed item; an empty list gives 0.
            Total = Itens.Sum(i => i.ValorLiquido);
        }
    }
}
