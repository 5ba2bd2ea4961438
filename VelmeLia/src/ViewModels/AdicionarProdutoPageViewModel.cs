/*
 * Builds the product picker for an order. OnLoad takes the active products and the client's sales
 * history from the services, wraps each product in a ProdutosPedido with purchase flags and a last
 * price, and keeps that set in _listaRaw. OnPesquisar filters and sorts _listaRaw by Pesquisar and
 * TipoOrdenacao into a new Lista, so OnLoad must finish before a search has data. Tapping a
 * product opens the item dialog, adds the result to the shared order in PedidosService, and
 * rewrites that row of Lista. The barcode page returns a scanned code through navigation
 * parameters into Pesquisar.
 */
using Acr.UserDialogs;
using MvvmHelpers.Commands;
using MvvmHelpers.Interfaces;
using Prism.Navigation;
using VelmeLia.Core.Helpers;
using VelmeLia.Core.Models;
using VelmeLia.Core.Services;
using VelmeLia.Database.Collections;
using VelmeLia.Helpers;
using VelmeLia.Models;
using VelmeLia.Services;
using PedidosService = VelmeLia.Core.Services.PedidosService;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace VelmeLia.ViewModels
{
    public class AdicionarProdutoPageViewModel : ViewModelBase
    {
        private IUserDialogs _dialog;
        private bool _isLoading;
        private string _pesquisar;
        private bool _isEnabled;
        /// <summary>
        /// Unfiltered set built by OnLoad. Every search starts again from it, so filters never
        /// narrow an earlier result.
        /// </summary>
        private IList<ProdutosPedido> _listaRaw;
        private List<Itens> _itensSelecionado;
        private ProdutosService _produtosService;
        private PedidosService _pedidosService;
        private ObservableCollection<ProdutosPedido> _lista;
        private ICommand _escolheProdutoCommand;
        private ProdutosPedido _produtoSelecionado;
        private bool _filtroOpen;
        /// <summary>
        /// 1 sorts by product Id and 2 by description. Any other value shows _listaRaw in its own
        /// order and ignores Pesquisar.
        /// </summary>
        private int _tipoOrdenacao;
        private bool _filtroCodigoSelect;
        private bool _filtroNomeSelect;

        public ICommand PesquisarCommand { get; }
        public ICommand TrocarOrdenacaoCommand { get; }
        public ICommand FiltroCommand { get; }
        public ICommand LerCodigoBarrasCommand { get; set; }

        public IAsyncCommand OnLoadCommand { get; }


        public bool IsLoading
        {
            get { return _isLoading; }
            set { SetProperty(ref _isLoading, value); }
        }

        public string Pesquisar
        {
            get { return _pesquisar; }
            set { SetProperty(ref _pesquisar, value); }
        }

        public ICommand EscolheProdutoCollectionCommand { get; set; }

        public ObservableCollection<ProdutosPedido> Lista
        {
            get { return _lista; }
            set { SetProperty(ref _lista, value); }
        }
        public ICommand EscolheProdutoCommand {
            get { return _escolheProdutoCommand; }
            set { SetProperty(ref _escolheProdutoCommand, value); }
        }

        public ProdutosPedido ProdutoSelecionado
        {
            get { return _produtoSelecionado; }
            set { SetProperty(ref _produtoSelecionado, value); }
        }

        /// <summary>
        /// Stock balance is shown when no company is loaded or when the company allows it.
        /// </summary>
        public bool ExibirSaldo => AuthService.Empresa == null || AuthService.Empresa.ExibeEstoque;

        public bool FiltroOpen
        {
            get { return _filtroOpen; }
            set { SetProperty(ref _filtroOpen, value); }
        }

        public int TipoOrdenacao
        {
            get { return _tipoOrdenacao; }
            set { SetProperty(ref _tipoOrdenacao, value); }
        }
        public bool FiltroCodigoSelect
        {
            get { return _filtroCodigoSelect; }
            set { SetProperty(ref _filtroCodigoSelect, value); }
        }

        public bool FiltroNomeSelect
        {
            get { return _filtroNomeSelect; }
            set { SetProperty(ref _filtroNomeSelect, value); }
        }

        public AdicionarProdutoPageViewModel(INavigationService navigationService, IUserDialogs dialog, ProdutosService produtosService, PedidosService pedidosService) : base(navigationService)
        {
            _dialog = dialog;
            _itensSelecionado = new List<Itens>();
            _produtosService = produtosService;
            _pedidosService = pedidosService;
            EscolheProdutoCommand = new Command(EscolheProduto);
            EscolheProdutoCollectionCommand = new Command(EscolheProdutoCollection);
            PesquisarCommand = new Command(OnPesquisar);
            TrocarOrdenacaoCommand = new Command(TrocarOrdenacao);
            FiltroCommand = new Command(AbrirFiltro);
            OnLoadCommand = new AsyncCommand(OnLoad);
            LerCodigoBarrasCommand = new AsyncCommand(LerCodigoBarras);

            IsLoading = true;
            FiltroOpen = false;
            // Starts in description order (2) with the name option marked.
            TipoOrdenacao = 2;
            FiltroNomeSelect = true;
        }

        private async Task LerCodigoBarras()
        {
            await NavigationService.NavigateAsync("BarcodeReaderPage");
        }

        private void AbrirFiltro()
        {
            FiltroOpen = !FiltroOpen;
        }

        private async void TrocarOrdenacao(object ordem)
        {
            // The options act like radio buttons: choosing 1 clears the name mark and choosing 2
            // clears the code mark. The value must parse as an int or int.Parse throws.
            if (ordem.ToString() == "1")
            {
                FiltroNomeSelect = false;
            }
            else if (ordem.ToString() == "2")
            {
                FiltroCodigoSelect = false;
            }

            TipoOrdenacao = int.Parse(ordem.ToString());

            // Runs the search on the UI thread, where Lista is replaced and the other searches run.
            await Xamarin.Forms.Device.InvokeOnMainThreadAsync(() =>
                          {
                              OnPesquisar();
                          });

            // The filter panel closes only after the re-sorted list is in place.
            FiltroOpen = false;
        }

        public void OnPesquisar()
        {
            // When TipoOrdenacao is neither 1 nor 2, this raw list is shown as it is.
            IList<ProdutosPedido> listaFiltrada = _listaRaw;

            // ID
            if (TipoOrdenacao == 1)
            {
                if (!string.IsNullOrEmpty(Pesquisar))
                {
                    // Trims both ends. " 12 " becomes "12" and matches a description containing
                    // "12" in any letter case, an Id whose digits contain it (312 or 120), or an
                    // EAN exactly equal to "12".
                    string searchTerm = Pesquisar.TrimEnd().TrimStart();
                    listaFiltrada = listaFiltrada.Where(l => l.Produto.Descricao.ToUpper().Contains(searchTerm.ToUpper()) || l.Produto.Id.ToString().Contains(searchTerm) || l.Produto.CodigoEan.Equals(searchTerm)).OrderBy(l => l.Produto.Id).ToList();
                }
                else
                {
                    listaFiltrada = listaFiltrada.OrderBy(l => l.Produto.Id).ToList();
                }
            }
            // DESCRIÇÃO
            else if (TipoOrdenacao == 2)
            {
                if (!string.IsNullOrEmpty(Pesquisar))
                {
                    string searchTerm = Pesquisar.TrimEnd().TrimStart();
                    // Uses the same match rule as the Id branch; only the sort key differs.
                    listaFiltrada = listaFiltrada.Where(l => l.Produto.Descricao.ToUpper().Contains(searchTerm.ToUpper()) || l.Produto.Id.ToString().Contains(searchTerm) || l.Produto.CodigoEan.Equals(searchTerm)).OrderBy(l => l.Produto.Descricao).ToList();
                }
                else
                {
                    listaFiltrada = listaFiltrada.OrderBy(l => l.Produto.Descricao).ToList();
                }
            }

            // Replaces Lista as a whole, so the bound view gets a single property change.
            Lista = new ObservableCollection<ProdutosPedido>(listaFiltrada);
        }

        public async Task OnLoad()
        {
            // Month bounds for IsProdutoCompradoMes run from day 1 at midnight to the last day at
            // midnight. DaysInMonth gives that last day, for example 30 for a 30-day month.
            var dataHoje = DateTime.Today;
            var primeiroDiaDoMes = new DateTime(dataHoje.Year, dataHoje.Month, 1);
            var ultimoDiaDoMes = new DateTime(dataHoje.Year, dataHoje.Month, DateTime.DaysInMonth(dataHoje.Year, dataHoje.Month));

            // This history is searched once for each product below. Its order decides which two
            // entries count as that product's purchases.
            var itensCliente = _pedidosService.ProdutosVendidosCliente();

            var itensComprado = _pedidosService.ProdutoJaVendidoNoMes();
            var produtos = await _produtosService.Get(true);
            _listaRaw = produtos.Where(p => p.IsAtivo).Select(p =>
            {
                // Keeps at most the first two history entries for this product. compras[0]
                // supplies LastPrice and LastOrder; with no entries these fall back to 0 and the
                // current time.
                var compras = itensCliente.FindAll(id => id.ProductId == p.Id).Take(2).ToList();
                var haveItem = itensCliente.Exists(id => id.ProductId == p.Id);

                // IsProdutoAdicionado marks products already in the current order.
                // IsProdutoCompradoMes checks only the two kept entries, so an older sale in this
                // month is not counted.
                return new ProdutosPedido(p)
                {
                    IsProdutoAdicionado = _pedidosService.Pedido.Itens.Exists(prod => prod.Produto.Id == p.Id),
                    IsProdutoComprado = compras != null && compras.Count > 0,
                    IsProdutoVendidoMes = itensComprado.Exists(id => id == p.Id),
                    LastPrice = compras != null && compras.Count > 0 ? compras[0].Price : 0,
                    LastOrder = compras != null && compras.Count > 0 ? compras[0].Date : DateTime.Now,
                    UltimasCompras = compras,
                    IsProdutoCompradoMes = compras.Find(c => (c.Date >= primeiroDiaDoMes && c.Date <= ultimoDiaDoMes)) != null,
                    IsItemVendido = haveItem
                };
            }).ToList();

            // Fills Lista in the default order once the raw list exists.
            OnPesquisar();
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Only a back navigation that carries "barcode", as BarcodeReaderPageViewModel sends,
            // changes Pesquisar. Setting Pesquisar alone does not re-filter Lista.
            if (parameters.GetNavigationMode() == NavigationMode.Back && parameters.TryGetValue<string>("barcode", out string barcode))
            {
                Pesquisar = barcode;
            }
        }

        private async void EscolheProdutoCollection()
        {
            var produto = ProdutoSelecionado;
            // The index is read before the null check but is used only once a product is chosen.
            var index = Lista.IndexOf(produto);

            if (produto != null)
            {
                // With BloquearAddPedido on, a product already in the order cannot be added again;
                // with it off, any product can. AuthService.Empresa must be loaded here, unlike in
                // ExibirSaldo.
                if ((AuthService.Empresa.BloquearAddPedido && !produto.IsProdutoAdicionado) || !AuthService.Empresa.BloquearAddPedido)
                {
                    var item = await DialogsHelper.ItemOption(produto);

                    // A null result from the dialog adds nothing.
                    if (item != null)
                    {
                        _pedidosService.AdicionarItem(item);
                        produto.IsProdutoAdicionado = true;
                        // The row gets a cloned object, so the view finds a different instance in
                        // that slot and redraws the flag.
                        var cloneProduto = (ProdutosPedido)ObjectHelper.Clone(produto);
                        Lista[index] = cloneProduto;
                    }

                    // Selection is cleared whether or not an item was added.
                    ProdutoSelecionado = null;
                }
            }
        }

        private async void EscolheProduto(object itemSelecionado)
        {
            // The tap parameter carries the item and its position. That position indexes Lista, so
            // it must match the Lista currently shown.
            var itemParam = (ListViewExTappedParam)itemSelecionado;
            var produto = (ProdutosPedido)itemParam.Item;

            if ((AuthService.Empresa.BloquearAddPedido && !produto.IsProdutoAdicionado) || !AuthService.Empresa.BloquearAddPedido)
            {
                var item = await DialogsHelper.ItemOption(produto);

                if (item != null)
                {
                    _pedidosService.AdicionarItem(item);
                    produto.IsProdutoAdicionado = true;
                    // Writing the same object back into its slot raises a replace event on Lista,
                    // so the row refreshes.
                    Lista[itemParam.Index] = produto;
                }
            }
        }
    }
}
