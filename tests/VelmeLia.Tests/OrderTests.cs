using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using LiteDB;
using Microsoft.AspNetCore.Builder;
using Plugin.CurrentActivity;
using Rg.Plugins.Popup.Services;
using VelmeLia.Core.Services;
using VelmeLia.Database.Collections;
using VelmeLia.Dialogs;
using VelmeLia.Models;
using VelmeLia.ViewModels;
using VelmeLia.Views;
using Xamarin.Forms;
using Xunit;

namespace VelmeLia.Tests
{
    /// <summary>
    /// The order wizard from the menu's "Novo Pedido" to the order stored, and the pending orders
    /// tab (edit, delete, send), as carlos on the back-office stand-in. The phone is a Brazilian
    /// one: the item popup's number entries read digits in the pt-BR culture.
    /// </summary>
    public class OrderTests : IAsyncLifetime
    {
        private WebApplication _server;
        private AppHost _host;
        private WelcomePage _welcome;
        private readonly StringWriter _saida = new StringWriter();
        private TextWriter _console;
        private CultureInfo _cultura;

        public async Task InitializeAsync()
        {
            _cultura = CultureInfo.DefaultThreadCurrentCulture;
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("pt-BR");
            TestHome.NewHome();
            _server = await TestHome.StartBackOffice();
            _console = Console.Out;
            Console.SetOut(TextWriter.Synchronized(_saida));
            (_host, _welcome) = await AppHost.Start<WelcomePage>();
        }

        public async Task DisposeAsync()
        {
            _host.Dispose();
            Console.SetOut(_console);
            CultureInfo.DefaultThreadCurrentCulture = _cultura;
            await _server.DisposeAsync();
        }

        private static T Resolve<T>() => HomeTests.Resolve<T>();

        private Task Dialogo(string texto) => AppHost.Until(() => _saida.ToString().Contains(texto));

        private static ILiteCollection<Pedidos> Pedidos => Resolve<LiteDatabase>().GetCollection<Pedidos>();

        private static Pedidos Pedido(int id) => Pedidos.Include(p => p.Itens.Select(i => i.Produto)).FindById(id);

        private static double Saldo(int produto) => Resolve<LiteDatabase>().GetCollection<Produtos>().FindById(produto).GetSaldo(AuthService.Empresa.IsSaldoGeral, AuthService.Empresa.Id);

        private static T Vm<T>(Page page) => (T)page.BindingContext;

        /// <summary>
        /// Logs carlos in to the company and syncs products, clients and payment terms.
        /// </summary>
        private async Task<MenuPage> Entrar(int empresa = 1)
        {
            await AppHost.Until(() => Resolve<LiteDatabase>().GetCollection<Empresas>().Count() == 2);
            var login = Vm<LoginPageViewModel>(await AppHost.Show<LoginPage>(() => Vm<WelcomePageViewModel>(_welcome).AbrirLoginCommand.Execute(null)));
            await AppHost.Until(() => login.EmpresaSelecionada?.Id == 1);
            login.EmpresaSelecionada = login.Empresas.Single(e => e.Id == empresa);
            login.Login = "carlos";
            login.Senha = "1234";
            var menu = await AppHost.Show<MenuPage>(() => login.MakeLoginCommand.Execute());
            var sync = Vm<SincronizacaoPageViewModel>(await AppHost.Show<SincronizacaoPage>(() => Vm<MenuPageViewModel>(menu).SincronizacoesCommand.Execute(null)));
            await AppHost.OnLoop(() => sync.SyncProdutosCommand.Execute(null));
            await Dialogo("Sincronização feita com sucesso");
            await AppHost.OnLoop(() => sync.SyncClientesCommand.Execute(null));
            await AppHost.Until(() => sync.LastSyncClientes.Date == DateTime.Today);
            await AppHost.OnLoop(() => sync.SyncFormasPagamentoCommand.Execute(null));
            await AppHost.Until(() => sync.LastSyncFormaPagamento.Date == DateTime.Today);
            return await AppHost.Show<MenuPage>(() => Voltar());
        }

        /// <summary>
        /// The phone's Back key.
        /// </summary>
        private static void Voltar() => CrossCurrentActivity.Current.Activity.OnBackPressed();

        private static async Task<EscolheProdutoPageViewModel> EscolherCliente(EscolheClientePageViewModel clientes, int cliente)
        {
            await AppHost.Until(() => clientes.Lista.Count > 0);
            // The list's selection runs EscolheClienteCommand, as a tap on the row does.
            return Vm<EscolheProdutoPageViewModel>(await AppHost.Show<EscolheProdutoPage>(() => clientes.ClienteSelecionado = clientes.Lista.Single(c => c.Id == cliente)));
        }

        private static async Task<AdicionarProdutoPageViewModel> AbrirProdutos(EscolheProdutoPageViewModel itens)
        {
            var produtos = Vm<AdicionarProdutoPageViewModel>(await AppHost.Show<AdicionarProdutoPage>(() => itens.AdicionarProdutoCommand.Execute(null)));
            await AppHost.Until(() => produtos.Lista?.Count > 0);
            return produtos;
        }

        /// <summary>
        /// Taps the product's row and waits for the item popup.
        /// </summary>
        private static async Task<PedidoItemOptions> AbrirItem(AdicionarProdutoPageViewModel produtos, int produto)
        {
            await AppHost.OnLoop(() => produtos.ProdutoSelecionado = produtos.Lista.Single(p => p.Produto.Id == produto));
            PedidoItemOptions popup = null;
            await AppHost.Until(() => (popup = PopupNavigation.Instance.PopupStack.LastOrDefault() as PedidoItemOptions) != null);
            return popup;
        }

        private static IEnumerable<T> Views<T>(Element element)
        {
            foreach (var filho in ((IElementController)element).LogicalChildren)
            {
                if (filho is T view)
                {
                    yield return view;
                }
                foreach (var neto in Views<T>(filho))
                {
                    yield return neto;
                }
            }
        }

        /// <summary>
        /// Types the quantity and the discount (digits, the last two the cents, as the entry
        /// reads them) and taps the popup's check button.
        /// </summary>
        private static Task PreencherItem(PedidoItemOptions popup, string quantidade, string desconto = null) => AppHost.OnLoop(() =>
        {
            Views<Entry>(popup).Single(e => e.Placeholder == "Quantidade").Text = quantidade;
            if (desconto != null)
            {
                Views<VelmeLia.Controls.NumberEntry>(popup).First(e => e.DecimalDigits == 2).Text = desconto;
            }
            ((IButtonController)Views<Button>(popup).Last()).SendClicked();
        });

        private static async Task AdicionarItem(AdicionarProdutoPageViewModel produtos, int produto, string quantidade, string desconto = null)
        {
            var popup = await AbrirItem(produtos, produto);
            await PreencherItem(popup, quantidade, desconto);
            await AppHost.Until(() => PopupNavigation.Instance.PopupStack.Count == 0);
        }

        private static async Task<ResumoPedidoPageViewModel> EscolherCondicao(EscolheProdutoPageViewModel itens, int condicao)
        {
            var condicoes = Vm<EscolheCondicaoPagamentoPageViewModel>(await AppHost.Show<EscolheCondicaoPagamentoPage>(() => itens.IrFormaPagamentoCommand.Execute(null)));
            return Vm<ResumoPedidoPageViewModel>(await AppHost.Show<ResumoPedidoPage>(() =>
                condicoes.EscolheCondicaoCommand.Execute(new ListViewExTappedParam { Item = condicoes.Lista.Single(f => f.Id == condicao) })));
        }

        /// <summary>
        /// Client 1, two coffees with 5 % off and three sugars, paid in 30/60/90 days, saved.
        /// </summary>
        private async Task<MenuPage> TirarPedido(MenuPage menu, int cliente = 1)
        {
            var clientes = Vm<EscolheClientePageViewModel>(await AppHost.Show<EscolheClientePage>(() => Vm<MenuPageViewModel>(menu).NovoPedidoCommand.Execute(null)));
            var itens = await EscolherCliente(clientes, cliente);
            var produtos = await AbrirProdutos(itens);
            await AdicionarItem(produtos, 1001, "2", "500");
            await AdicionarItem(produtos, 1002, "3");
            await AppHost.OnLoop(Voltar);
            await AppHost.Until(() => itens.Itens.Count == 2);
            var resumo = await EscolherCondicao(itens, 2);
            return await AppHost.Show<MenuPage>(() => resumo.SalvarCommand.Execute(null));
        }

        [Fact]
        public async Task Order_taken_through_the_wizard_is_saved_with_its_client_items_discount_and_terms()
        {
            var menu = await TirarPedido(await Entrar());

            var pedido = Pedido(101);
            Assert.Equal(1, pedido.Cliente.Id);
            Assert.Equal(2, pedido.FormaPagamento.Id);
            Assert.Equal(new[] { (1001, 2d, 5d, TipoValor.Porcentagem), (1002, 3d, 0d, TipoValor.Porcentagem) },
                pedido.Itens.Select(i => (i.Produto.Id, i.Quantidade, i.Desconto, i.TipoDesconto)));
            Assert.Equal(19.9 * 2 * 0.95 + 4.99 * 3, pedido.Total, 2);
            Assert.False(pedido.IsSync);
            Assert.Equal(118, Saldo(1001));
            Assert.Equal(297, Saldo(1002));
            Assert.Equal(DateTime.Today, Resolve<LiteDatabase>().GetCollection<Clientes>().FindById(1).UltimaVenda.Date);
            await AppHost.Until(() => Vm<MenuPageViewModel>(menu).TotalMensal?.Quantidade == 1);
        }
    }
}
