/*
 * Shows the details of the promotion received as the "promocao" navigation parameter. On the first
 * initialization it loads, under a loading dialog, the clients and payment forms whose ids are in
 * the promotion's lists. It also builds one PromocaoItemInfo per promotion item, pairing the
 * promotional price with the product's regular price for the current company. IsShowClientes and
 * IsShowFormaPagamentos are true when the matching list came back null or empty.
 */
using Acr.UserDialogs;
using Prism.Common;
using Prism.Navigation;
using VelmeLia.Core.Models;
using VelmeLia.Core.Services;
using VelmeLia.Database.Collections;
using VelmeLia.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace VelmeLia.ViewModels
{
    public class PromocaoDetailsPageViewModel : ViewModelBase
    {
        private Promocao _promocao;
        private IList<Clientes> _clientes;
        private IList<FormaPagamento> _formasPagamento;
        private IList<PromocaoItemInfo> _produtos;

        private ClientesService _clientesService;
        private IUserDialogs _userDialogs;
        private ProdutosService _produtosService;
        private FormasPagamentoService _formasPagamentoService;

        private bool _isFirstLoad;
        private bool _isShowClientes;
        private bool _isShowFormaPagamentos;
        private PromocaoItemInfo _produtoSelecionado;

        public ICommand AbrirProdutoCommand { get; set; }

        public Promocao Promocao
        {
            get => _promocao;
            set => SetProperty(ref _promocao, value);
        }

        public IList<Clientes> Clientes
        {
            get => _clientes;
            set => SetProperty(ref _clientes, value);
        }

        public IList<FormaPagamento> FormasPagamento
        {
            get => _formasPagamento;
            set => SetProperty(ref _formasPagamento, value);
        }

        public bool IsShowClientes
        {
            get => _isShowClientes;
            set => SetProperty(ref _isShowClientes, value);
        }

        public bool IsShowFormaPagamentos
        {
            get => _isShowFormaPagamentos;
            set => SetProperty(ref _isShowFormaPagamentos, value);
        }

        public IList<PromocaoItemInfo> Produtos
        {
            get => _produtos;
            set => SetProperty(ref _produtos, value);
        }

        public PromocaoItemInfo ProdutoSelecionado
        {
            get => _produtoSelecionado;
            set => SetProperty(ref _produtoSelecionado, value);
        }

        public PromocaoDetailsPageViewModel(IUserDialogs userDialogs, ProdutosService produtosService, FormasPagamentoService formasPagamentoService, ClientesService clientesService)
        {
            _produtosService = produtosService;
            _formasPagamentoService = formasPagamentoService;
            _clientesService = clientesService;
            _userDialogs = userDialogs;
        }

        public override Task InitializeAsync(INavigationParameters parameters)
        {
            return Task.Run(() =>
            {
                // Promocao is read on every call. _isFirstLoad is never cleared, so the lists
                // below are built only once per instance, from whichever promotion the first call
                // received.
                Promocao = parameters.GetValue<Promocao>("promocao");

                if (!_isFirstLoad)
                {
                    _isFirstLoad = true;

                    _userDialogs.ShowLoading("Carregando dados da promoção");

                    try
                    {
                        if (Clientes == null)
                        {
                            CarregarClientes();
                        }

                        if (FormasPagamento == null)
                        {
                            CarregarFormaPagamento();
                        }

                        if (Produtos == null)
                        {
                            CarregarProdutos();
                        }

                        // With no matching clients, for example when Promocao.Clientes holds no
                        // ids, Clientes.Count is 0 and IsShowClientes becomes true.
                        IsShowClientes = !(Clientes?.Count > 0);
                        IsShowFormaPagamentos = !(FormasPagamento?.Count > 0);
                    }
                    finally
                    {
                        // The dialog is hidden even if a loader throws. The exception then
                        // surfaces through the Task returned by InitializeAsync.
                        _userDialogs.HideLoading();
                    }
                }
            });
        }

        private void CarregarClientes()
        {
            // Keeps only the clients whose Id appears in the promotion's Clientes id list.
            Clientes = _clientesService.List(c => Promocao.Clientes.Contains(c.Id)).ToList();
        }

        private void CarregarFormaPagamento()
        {
            FormasPagamento = _formasPagamentoService.List(f => Promocao.FormasPagamentos.Contains(f.Id)).ToList();
        }

        private void CarregarProdutos()
        {
            Produtos = Promocao.Itens.Select(p =>
            {
                // A missing product falls back to an empty Produtos, so Name is empty for it; with
                // no price for the current company, Preco is 0.
                var produto = _produtosService.Get(p.Id) ?? new Produtos();

                return new PromocaoItemInfo()
                {
                    Id = p.Id,
                    PrecoPromocao = p.Preco,
                    Preco = produto.Precos?.Find(i => i.Empresa.Id == AuthService.Empresa.Id)?.PrecoVenda ?? 0,
                    Name = produto.Descricao,
                    Desconto = p.Desconto
                };
            }).ToList();
        }
    }
}
