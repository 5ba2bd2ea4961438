/*
 * Loads the products from the products service and sorts them by description. It then filters them
 * by the search text into a bindable list. A tap on a row hands the selected product to the router
 * and clears the selection. The list is first filled when the page initializes, and OnPesquisar
 * can be called again to refresh it from the service.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Prism.Navigation;
using VelmeLia.Database.Collections;
using VelmeLia.Interfaces;
using VelmeLia.Services;
using Xamarin.Forms;

namespace VelmeLia.ViewModels
{
    /// <summary>
    /// Catalogue of the company's products with a search; the tapped product opens its detail page.
    /// </summary>
    public class ConsultaProdutosPageViewModel : ViewModelBase
    {
        private ProdutosService _produtosService;
        private IRouterService _routerService;
        private List<Produtos> _produtos;
        private Produtos _produtoSelecionado;
        private string _pesquisa;

        public ICommand EscolheProdutoCommand { get; }

        public List<Produtos> Produtos { get => _produtos; set => SetProperty(ref _produtos, value); }
        public Produtos ProdutoSelecionado { get => _produtoSelecionado; set => SetProperty(ref _produtoSelecionado, value); }
        public string Pesquisa { get => _pesquisa; set => SetProperty(ref _pesquisa, value); }

        public ConsultaProdutosPageViewModel(ProdutosService produtosService, IRouterService routerService)
        {
            _produtosService = produtosService;
            _routerService = routerService;

            EscolheProdutoCommand = new Command(EscolheProduto);
        }

        /// <summary>
        /// Description, code and EAN are matched against the search text, ignoring case.
        /// </summary>
        public async void OnPesquisar()
        {
            // The service is queried anew on every search. Sorting comes before filtering, so a
            // filtered list keeps description order.
            var produtos = (await _produtosService.Get()).OrderBy(p => p.Descricao);
            // Both sides are upper-cased, which makes the match ignore case. A null or empty
            // search shows every product.
            var pesquisa = Pesquisa?.ToUpper();

            Produtos = string.IsNullOrEmpty(pesquisa) ? produtos.ToList() : produtos.Where(p =>
                p.Descricao.ToUpper().Contains(pesquisa)
                || p.Id.ToString().Contains(pesquisa)
                || p.CodigoEan.Contains(pesquisa)).ToList();
        }

        private async void EscolheProduto()
        {
            if (ProdutoSelecionado != null)
            {
                var produto = ProdutoSelecionado;
                // Cleared so the same product can be tapped again on return.
                ProdutoSelecionado = null;
                await _routerService.VisualizarProduto(produto);
            }
        }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);
            // OnPesquisar is async void, so Initialize returns before the list is filled. The list
            // appears when the service's call completes.
            OnPesquisar();
        }
    }
}
