/*
 * Takes orders through the app's wizard pages and checks what lands in the LiteDB database: the
 * order, its items, the stock balances and the client's last sale. Each private helper drives one
 * step (login with sync, client, product list, item popup, payment term) and returns the next
 * step's page or view model. This lets TirarPedido chain them into a full order. Each step waits
 * for the page or state it expects, because navigation and loads finish on the app's loop. Orders
 * are read back by id, the first saved being 101 and the next 102, and stock is read through Saldo
 * for the session company.
 */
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
    /// tab (edit, delete, send), as carlos on the back-office stand-in.
    /// </summary>
    public class OrderTests : AppTest
    {
        /// <summary>
        /// Resolves the collection again on each read, so every check sees the current database.
        /// </summary>
        private static ILiteCollection<Pedidos> Pedidos => Resolve<LiteDatabase>().GetCollection<Pedidos>();

        /// <summary>
        /// Include fills each item's referenced product, so assertions can read i.Produto.Id from
        /// the stored order.
        /// </summary>
        private static Pedidos Pedido(int id) => Pedidos.Include(p => p.Itens.Select(i => i.Produto)).FindById(id);

        /// <summary>
        /// Reads a product's stock for the session company, passing GetSaldo whether the company
        /// keeps a general balance and its id. For example, 1001 starts at 120 and reads 118 after
        /// an order of two.
        /// </summary>
        private static double Saldo(int produto) => Resolve<LiteDatabase>().GetCollection<Produtos>().FindById(produto).GetSaldo(AuthService.Empresa.IsSaldoGeral, AuthService.Empresa.Id);

        /// <summary>
        /// Casts a page's binding context to its view model type.
        /// </summary>
        private static T Vm<T>(Page page) => (T)page.BindingContext;

        /// <summary>
        /// Logs carlos in to the company and syncs products, clients and payment terms.
        /// </summary>
        private async Task<MenuPage> Entrar(int empresa = 1)
        {
            // empresa is passed by name to the base login, so a fact can start in company 2.
            var menu = await Entrar(await AbrirLogin(), empresa: empresa);
            var sync = Vm<SincronizacaoPageViewModel>(await AppHost.Show<SincronizacaoPage>(() => Vm<MenuPageViewModel>(menu).SincronizacoesCommand.Execute(null)));
            // Each sync is given a getter for its last-sync date, which marks when the run has
            // finished.
            await Sincronizar(sync.SyncProdutosCommand, () => sync.LastSyncProdutos);
            await Sincronizar(sync.SyncClientesCommand, () => sync.LastSyncClientes);
            await Sincronizar(sync.SyncFormasPagamentoCommand, () => sync.LastSyncFormaPagamento);
            // Back from the sync page lands on the menu, and that page is returned.
            return await AppHost.Show<MenuPage>(() => Voltar());
        }

        /// <summary>
        /// The phone's Back key.
        /// </summary>
        private static void Voltar() => CrossCurrentActivity.Current.Activity.OnBackPressed();

        private static async Task<EscolheProdutoPageViewModel> EscolherCliente(EscolheClientePageViewModel clientes, int cliente)
        {
            // Without this wait, Single below would throw on a list that is still loading.
            await AppHost.Until(() => clientes.Lista.Count > 0);
            // The list's selection runs EscolheClienteCommand, as a tap on the row does.
            return Vm<EscolheProdutoPageViewModel>(await AppHost.Show<EscolheProdutoPage>(() => clientes.ClienteSelecionado = clientes.Lista.Single(c => c.Id == cliente)));
        }

        private static async Task<AdicionarProdutoPageViewModel> AbrirProdutos(EscolheProdutoPageViewModel itens)
        {
            // The items page's add command opens the product list.
            var produtos = Vm<AdicionarProdutoPageViewModel>(await AppHost.Show<AdicionarProdutoPage>(() => itens.AdicionarProdutoCommand.Execute(null)));
            // Lista can be null before the load; Lista?.Count > 0 is then false, so the wait goes
            // on.
            await AppHost.Until(() => produtos.Lista?.Count > 0);
            return produtos;
        }

        /// <summary>
        /// Taps the product's row and waits for the item popup.
        /// </summary>
        private static async Task<PedidoItemOptions> AbrirItem(AdicionarProdutoPageViewModel produtos, int produto)
        {
            // Assigning the selection opens the item popup, as a tap on the row does.
            await AppHost.OnLoop(() => produtos.ProdutoSelecionado = produtos.Lista.Single(p => p.Produto.Id == produto));
            PedidoItemOptions popup = null;
            // Watches the top of the popup stack for a PedidoItemOptions; the assignment inside
            // the lambda keeps it for the return.
            await AppHost.Until(() => (popup = PopupNavigation.Instance.PopupStack.LastOrDefault() as PedidoItemOptions) != null);
            return popup;
        }

        /// <summary>
        /// Walks LogicalChildren depth first, yielding a match before searching inside it. Matches
        /// nested inside other matches are returned too.
        /// </summary>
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
            // Single throws unless exactly one entry has the "Quantidade" placeholder.
            Views<Entry>(popup).Single(e => e.Placeholder == "Quantidade").Text = quantidade;
            if (desconto != null)
            {
                // The discount entry is the first NumberEntry with two decimal digits, so "500"
                // reads as 5.00. The last button found in the tree is the check button.
                Views<VelmeLia.Controls.NumberEntry>(popup).First(e => e.DecimalDigits == 2).Text = desconto;
            }
            ((IButtonController)Views<Button>(popup).Last()).SendClicked();
        });

        private static async Task AdicionarItem(AdicionarProdutoPageViewModel produtos, int produto, string quantidade, string desconto = null)
        {
            // Opening and filling are separate steps so that a fact can change other fields in
            // between, as the barcode fact does.
            var popup = await AbrirItem(produtos, produto);
            await PreencherItem(popup, quantidade, desconto);
            // An empty popup stack means the item was accepted; a refused item leaves the popup
            // open, as the discount fact shows.
            await AppHost.Until(() => PopupNavigation.Instance.PopupStack.Count == 0);
        }

        private static async Task<ResumoPedidoPageViewModel> EscolherCondicao(EscolheProdutoPageViewModel itens, int condicao)
        {
            // Leaves the items page for the payment terms list.
            var condicoes = Vm<EscolheCondicaoPagamentoPageViewModel>(await AppHost.Show<EscolheCondicaoPagamentoPage>(() => itens.IrFormaPagamentoCommand.Execute(null)));
            // The term is passed as a ListViewExTappedParam carrying the row, as a tap would; for
            // this company's plain terms it goes straight to the summary.
            return Vm<ResumoPedidoPageViewModel>(await AppHost.Show<ResumoPedidoPage>(() =>
                condicoes.EscolheCondicaoCommand.Execute(new ListViewExTappedParam { Item = condicoes.Lista.Single(f => f.Id == condicao) })));
        }

        /// <summary>
        /// Client 1, two coffees with 5 % off and three sugars, paid in 30/60/90 days, saved.
        /// </summary>
        private async Task<MenuPage> TirarPedido(MenuPage menu, int cliente = 1)
        {
            // The menu's new order command opens the client list.
            var clientes = Vm<EscolheClientePageViewModel>(await AppHost.Show<EscolheClientePage>(() => Vm<MenuPageViewModel>(menu).NovoPedidoCommand.Execute(null)));
            var itens = await EscolherCliente(clientes, cliente);
            var produtos = await AbrirProdutos(itens);
            // Product 1001, two units at "500", that is 5.00 % off; then 1002, three units with no
            // discount.
            await AdicionarItem(produtos, 1001, "2", "500");
            await AdicionarItem(produtos, 1002, "3");
            // Back leaves the product list for the items page, which should then hold both items.
            await AppHost.OnLoop(Voltar);
            await AppHost.Until(() => itens.Itens.Count == 2);
            var resumo = await EscolherCondicao(itens, 2);
            // Saving returns to the menu, which is handed back for further steps.
            return await AppHost.Show<MenuPage>(() => resumo.SalvarCommand.Execute(null));
        }

        [Fact]
        public async Task Order_taken_through_the_wizard_is_saved_with_its_client_items_discount_and_terms()
        {
            var menu = await TirarPedido(await Entrar());

            // The first order saved gets id 101.
            var pedido = Pedido(101);
            Assert.Equal(1, pedido.Cliente.Id);
            Assert.Equal(2, pedido.FormaPagamento.Id);
            Assert.Equal(new[] { (1001, 2d, 5d, TipoValor.Porcentagem), (1002, 3d, 0d, TipoValor.Porcentagem) },
                pedido.Itens.Select(i => (i.Produto.Id, i.Quantidade, i.Desconto, i.TipoDesconto)));
            // 19.9 × 2 × 0.95 = 37.81 plus 4.99 × 3 = 14.97 gives 52.78, compared to two decimal
            // places.
            Assert.Equal(19.9 * 2 * 0.95 + 4.99 * 3, pedido.Total, 2);
            Assert.False(pedido.IsSync);
            // Stock is taken at save: 120 − 2 = 118 and 300 − 3 = 297.
            Assert.Equal(118, Saldo(1001));
            Assert.Equal(297, Saldo(1002));
            Assert.Equal(DateTime.Today, Resolve<LiteDatabase>().GetCollection<Clientes>().FindById(1).UltimaVenda.Date);
            // The menu's monthly total counts this one order once it reloads.
            await AppHost.Until(() => Vm<MenuPageViewModel>(menu).TotalMensal?.Quantidade == 1);
        }

        /// <summary>
        /// Taps the row of a step's list (establishment, payment method, option, type).
        /// </summary>
        private static async Task<TPage> Escolher<TPage>(Page passo, string valor) where TPage : Page
        {
            // Each step's view model is reached through dynamic for its Lista and EscolheCommand,
            // so one helper serves all four step pages.
            dynamic vm = passo.BindingContext;
            // Lista is read as a key-value map and the row is picked by its shown value; Single
            // throws if no row or more than one row matches.
            var item = ((IDictionary<string, string>)vm.Lista).Single(l => l.Value == valor);
            // The command gets the row in a ListViewExTappedParam, as a tap would, and the next
            // step's page is awaited.
            return await AppHost.Show<TPage>(() => ((System.Windows.Input.ICommand)vm.EscolheCommand).Execute(new ListViewExTappedParam { Item = item }));
        }

        [Fact]
        public async Task Order_of_the_bMindy_company_found_by_barcode_goes_through_its_four_steps()
        {
            // Company 2 takes its orders through the extra steps.
            var menu = await Entrar(2);
            var clientes = Vm<EscolheClientePageViewModel>(await AppHost.Show<EscolheClientePage>(() => Vm<MenuPageViewModel>(menu).NovoPedidoCommand.Execute(null)));
            var itens = await EscolherCliente(clientes, 5);
            var produtos = await AbrirProdutos(itens);

            var leitor = await AppHost.Show<VelmeLia.Views.BarcodeReader.BarcodeReaderPage>(() => produtos.LerCodigoBarrasCommand.Execute(null));
            var camera = Views<ZXing.Net.Mobile.Forms.ZXingScannerView>(leitor).Single();
            // Raises a scan result on the scanner view as the camera would; the product list then
            // narrows to one matching product.
            await AppHost.OnLoop(() => camera.RaiseScanResult(new ZXing.Result("7891000000076", null, null, ZXing.BarcodeFormat.EAN_13)));
            await AppHost.Until(() => produtos.Lista.Count == 1);
            // On a phone whose culture writes decimals with a dot, table A is picked and the unit
            // price typed as digits, the last three the decimals: 4990 is 4.990.
            var popup = await AbrirItem(produtos, 1007);
            await AppHost.OnLoop(() =>
            {
                CultureInfo.CurrentCulture = new CultureInfo("en-US");
                Views<Picker>(popup).Single().SelectedIndex = 1;
                Views<VelmeLia.Controls.NumberEntry>(popup).Single().Text = "4990";
            });
            // Quantity two; the check button then accepts the item with the price typed above.
            await PreencherItem(popup, "2");
            await AppHost.Until(() => PopupNavigation.Instance.PopupStack.Count == 0);
            // Restores pt-BR so later number parsing reads commas as decimals again.
            await AppHost.OnLoop(() => CultureInfo.CurrentCulture = new CultureInfo("pt-BR"));
            await AppHost.OnLoop(Voltar);
            await AppHost.Until(() => itens.Itens.Count == 1);
            var condicoes = Vm<EscolheCondicaoPagamentoPageViewModel>(await AppHost.Show<EscolheCondicaoPagamentoPage>(() => itens.IrFormaPagamentoCommand.Execute(null)));
            // For company 2, term 1 leads to the establishment step instead of the summary.
            var passo = await AppHost.Show<EscolheEstabelecimentoPage>(() =>
                condicoes.EscolheCondicaoCommand.Execute(new ListViewExTappedParam { Item = condicoes.Lista.Single(f => f.Id == 1) }));
            // Each pick is made by its shown label and returns the next step's page, ending at the
            // summary.
            var forma = await Escolher<EscolheFormaPagamentoPage>(passo, "Atacado");
            var opcao = await Escolher<EscolheOpcaoPage>(forma, "Pix");
            var tipo = await Escolher<EscolheTipoPage>(opcao, "Opção 03");
            var resumo = Vm<ResumoPedidoPageViewModel>(await Escolher<ResumoPedidoPage>(tipo, "Bonificação"));
            // The summary marks this company's order with IsMindy.
            Assert.True(resumo.IsMindy);
            await AppHost.Show<MenuPage>(() => resumo.SalvarCommand.Execute(null));

            var pedido = Pedido(101);
            Assert.Equal((2, 5, 1), (pedido.Empresa.Id, pedido.Cliente.Id, pedido.FormaPagamento.Id));
            // Each step stores the key of the row picked: "A", "P", "3" and "B".
            Assert.Equal(("A", "P", "3", "B"), (pedido.Estabelecimento.Key, pedido.MeioPagamento.Key, pedido.Opcao.Key, pedido.TipoOrcamento.Key));
            // Rounded to cents, the total is 4.99 × 12 × 2 = 119.76.
            Assert.Equal((1007, 2d, 4.99 * 12 * 2), (pedido.Itens.Single().Produto.Id, pedido.Itens.Single().Quantidade, Math.Round(pedido.Total, 2)));
        }

        /// <summary>
        /// The home's pending orders tab, once its list has loaded.
        /// </summary>
        private static async Task<PedidosPageViewModel> Pendentes(MenuPage menu, int quantos)
        {
            var home = (MainPage)menu.Parent;
            // Children[1] is the pending orders tab.
            var pedidos = Vm<PedidosPageViewModel>(await AppHost.Show<PedidosPage>(() => home.CurrentPage = home.Children[1]));
            // Waits for the expected count with the loading finished, so the list is not read in
            // the middle of a reload.
            await AppHost.Until(() => pedidos.Pedido?.Count == quantos && !pedidos.IsLoading);
            return pedidos;
        }

        /// <summary>
        /// Taps the first pending order and answers the action sheet.
        /// </summary>
        private static void Acao(PedidosPageViewModel pedidos, string acao)
        {
            // The answer is queued before the command runs, so it is ready when the action sheet
            // shows.
            DialogQueue.Enqueue(acao);
            // Acts on the first pending order in the list.
            pedidos.SelecionaPedidoCommand.Execute(new ListViewExTappedParam { Item = pedidos.Pedido[0] });
        }

        [Fact]
        public async Task Pending_order_edited_from_its_summary_saves_the_new_client_terms_and_items()
        {
            var pedidos = await Pendentes(await TirarPedido(await Entrar()), 1);
            var resumo = Vm<ResumoPedidoPageViewModel>(await AppHost.Show<ResumoPedidoPage>(() => Acao(pedidos, "Editar")));

            // EditarCommand takes the name of the page to open for editing.
            var clientes = Vm<EscolheClientePageViewModel>(await AppHost.Show<EscolheClientePage>(() => resumo.EditarCommand.Execute("EscolheClientePage")));
            await AppHost.Until(() => clientes.Lista.Count > 0);
            await AppHost.OnLoop(() => clientes.ClienteSelecionado = clientes.Lista.Single(c => c.Id == 5));
            // Picking client 5 updates the order the summary holds.
            await AppHost.Until(() => resumo.Pedido.Cliente.Id == 5);
            var condicoes = Vm<EscolheCondicaoPagamentoPageViewModel>(await AppHost.Show<EscolheCondicaoPagamentoPage>(() => resumo.EditarCommand.Execute("EscolheCondicaoPagamentoPage")));
            await AppHost.OnLoop(() => condicoes.EscolheCondicaoCommand.Execute(new ListViewExTappedParam { Item = condicoes.Lista.Single(f => f.Id == 3) }));
            await AppHost.Until(() => resumo.Pedido.FormaPagamento.Id == 3);
            // The items page opened from the summary is in edit mode.
            var itens = Vm<EscolheProdutoPageViewModel>(await AppHost.Show<EscolheProdutoPage>(() => resumo.EditarCommand.Execute("EscolheProdutoPage")));
            Assert.True(itens.IsEditPedido);
            // Removes the sugar, product 1002, from the order.
            await AppHost.OnLoop(() => itens.ApagarCommand.Execute(itens.Itens.Single(i => i.Produto.Id == 1002)));
            await AppHost.OnLoop(() => itens.FecharCommand.Execute(null));
            // Closing returns the summary with the one item left.
            await AppHost.Until(() => resumo.Itens.Count == 1);
            var menu = await AppHost.Show<MenuPage>(() => resumo.SalvarCommand.Execute(null));

            var pedido = Pedido(101);
            Assert.Equal((5, 3, 1001), (pedido.Cliente.Id, pedido.FormaPagamento.Id, pedido.Itens.Single().Produto.Id));
            Assert.Equal(1, Pedidos.Count());
            // After the edit, 1002's three units are back (300) and 1001 stays at 118; the delete
            // below returns 1001's two, giving 120.
            Assert.Equal((118, 300), (Saldo(1001), Saldo(1002)));
            pedidos = await Pendentes(menu, 1);
            await AppHost.OnLoop(() => Acao(pedidos, "Deletar"));
            await AppHost.Until(() => Pedidos.Count() == 0);
            Assert.Equal((120, 300), (Saldo(1001), Saldo(1002)));
        }

        [Fact]
        public async Task Pending_order_deleted_gives_its_stock_back()
        {
            var pedidos = await Pendentes(await TirarPedido(await Entrar()), 1);
            Assert.Equal(118, Saldo(1001));

            await AppHost.OnLoop(() => Acao(pedidos, "Deletar"));
            // The delete is finished once the tab's list is empty.
            await AppHost.Until(() => pedidos.Pedido.Count == 0);

            Assert.Equal(0, Pedidos.Count());
            // Both products return to their balances from before the order: 120 and 300.
            Assert.Equal(120, Saldo(1001));
            Assert.Equal(300, Saldo(1002));
        }

        [Fact]
        public async Task Pending_orders_sent_are_numbered_by_the_server_and_come_back_with_their_numbers()
        {
            // Two orders, for client 1 and then client 5, saved as 101 and 102.
            var menu = await TirarPedido(await TirarPedido(await Entrar()), 5);
            var pedidos = await Pendentes(menu, 2);

            await AppHost.OnLoop(() => pedidos.SyncPedidosCommand.Execute());
            await Dialogo("Pedidos enviados com sucesso");
            await AppHost.Until(() => pedidos.Pedido.Count == 0);
            // The server numbers them 5005 and 5006 in id order and both are marked as synced.
            Assert.Equal(new[] { (101, true, 5005), (102, true, 5006) }, new[] { 101, 102 }.Select(id => (id, Pedido(id).IsSync, Pedido(id).SystemId)));

            var sync = Vm<SincronizacaoPageViewModel>(await AppHost.Show<SincronizacaoPage>(() => Vm<MenuPageViewModel>(menu).SincronizacoesCommand.Execute(null)));
            // The order sync brings the sent orders back; the wait is on the later one's
            // PedidoAtualizado flag.
            await AppHost.OnLoop(() => sync.SyncPedidoCommand.Execute(null));
            await AppHost.Until(() => Pedido(102).PedidoAtualizado);
            // Coming back keeps each order's server number and client.
            Assert.Equal((5005, 1), (Pedido(101).SystemId, Pedido(101).Cliente.Id));
            Assert.Equal((5006, 5), (Pedido(102).SystemId, Pedido(102).Cliente.Id));
        }

        [Fact]
        public async Task Wizard_refuses_a_blocked_client_payment_without_items_and_an_item_over_the_maximum_discount()
        {
            var menu = await Entrar();
            var pagina = await AppHost.Show<EscolheClientePage>(() => Vm<MenuPageViewModel>(menu).NovoPedidoCommand.Execute(null));
            var clientes = Vm<EscolheClientePageViewModel>(pagina);
            await AppHost.Until(() => clientes.Lista.Count > 0);
            // Client 4 is blocked, so the selection leaves the session order without a client (id
            // 0).
            await AppHost.OnLoop(() => clientes.ClienteSelecionado = clientes.Lista.Single(c => c.Id == 4));
            Assert.Equal(0, await AppHost.OnLoop(() => Resolve<PedidosService>().Pedido.Cliente.Id));
            // The client page is still on top of the stack, so the wizard did not move on.
            Assert.Same(pagina, await AppHost.OnLoop(() => Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Last()));

            var itens = await EscolherCliente(clientes, 1);
            // Going to payment with no items shows the refusal and stays on the items page.
            await AppHost.OnLoop(() => itens.IrFormaPagamentoCommand.Execute(null));
            await Dialogo("Nenhum produto foi adicionado");
            var produtos = await AbrirProdutos(itens);
            // The sort by code replaces the list on the main loop, where the list's searches run.
            var noLoop = new List<bool>();
            // Records false only when Lista changes while off the main loop.
            produtos.PropertyChanged += (s, e) => noLoop.Add(e.PropertyName != nameof(produtos.Lista) || !Device.IsInvokeRequired);
            // Sort option "1" orders by code, which puts 1001 first.
            await AppHost.OnLoop(() => produtos.TrocarOrdenacaoCommand.Execute("1"));
            await AppHost.Until(() => produtos.Lista[0].Produto.Id == 1001);
            Assert.DoesNotContain(false, noLoop);
            var popup = await AbrirItem(produtos, 1001);
            // "1500" reads as 15.00 % off, more than the 10 % the dialog names.
            await PreencherItem(popup, "1", "1500");
            await Dialogo("O desconto desse item está abaixo do permitido de 10%");

            // The popup stays open and the order still has no items.
            Assert.Same(popup, PopupNavigation.Instance.PopupStack.Single());
            Assert.Empty(Resolve<PedidosService>().Pedido.Itens);
            // The Back key closes the item popup with no item.
            await AppHost.OnLoop(Voltar);
            await AppHost.Until(() => PopupNavigation.Instance.PopupStack.Count == 0);
            Assert.Empty(Resolve<PedidosService>().Pedido.Itens);
        }

        /// <summary>
        /// Opens the item page on the item, as a product's edit, and waits until it shows.
        /// </summary>
        private static async Task<AdicionarProdutoInfoPageViewModel> AbrirInfo(Itens item) =>
            Vm<AdicionarProdutoInfoPageViewModel>(await AppHost.Show<AdicionarProdutoInfoPage>(() =>
                Resolve<Prism.Navigation.INavigationService>().NavigateAsync("AdicionarProdutoInfoPage", new Prism.Navigation.NavigationParameters { { "produto", item } })));

        [Fact]
        public async Task Item_page_prices_a_saved_item_and_saves_its_new_percentage_discount_on_the_new_quantity()
        {
            var menu = await Entrar();
            await AppHost.Show<EscolheClientePage>(() => Vm<MenuPageViewModel>(menu).NovoPedidoCommand.Execute(null));
            // IncludeAll loads the product with its references, ready for the item page to price
            // it.
            var produto = Resolve<LiteDatabase>().GetCollection<Produtos>().IncludeAll().FindById(1001);
            // A value discount of 3 on 19.90 gives the total of 16.90.
            var item = new Itens { Produto = produto, Quantidade = 1, ValorUnitario = 19.9, ValorOriginal = 19.9, ValorDesconto = 3, ValorTotal = 16.9 };

            var info = await AbrirInfo(item);
            // The price name's first word, the discount type and amount, and the total are all
            // read back from the saved item.
            Assert.Equal(("Venda", "Valor", 3d, 16.9), (info.PrecoSelecionado?.Nome.Split(' ')[0], info.TipoDescontoNome, info.Desconto, info.Total));
            await AppHost.OnLoop(() =>
            {
                // Switching to 5 % and pressing plus once gives two units: 19.9 × 2 × 0.95 =
                // 37.81.
                info.TipoDescontoNome = "Porcentagem";
                info.Desconto = 5;
                info.PlusCommand.Execute(null);
            });
            Assert.Equal(19.9 * 2 * 0.95, info.Total, 2);
            // Adding returns to the client page and puts this same Itens instance into the session
            // order.
            await AppHost.Show<EscolheClientePage>(() => info.AdicionarCommand.Execute(null));

            Assert.Same(item, Resolve<PedidosService>().Pedido.Itens.Single());
            // The percentage is stored as the new discount and the value discount is cleared to 0.
            Assert.Equal((2d, 5d, 0d), (item.Quantidade, item.PercDesconto, item.ValorDesconto));
            info = await AbrirInfo(item);
            // Reopening the item shows the percentage type and amount it was saved with.
            Assert.Equal(("Porcentagem", 5d), (info.TipoDescontoNome, info.Desconto));
        }

        [Fact]
        public async Task Order_of_a_new_client_not_yet_sent_is_not_sent()
        {
            var menu = await Entrar();
            // Creates a client on the device only, with no sync to the server.
            var novo = await AppHost.OnLoop(() => Resolve<ClientesService>().Create(new Clientes { Nome = "MERCEARIA NOVA LTDA", Fantasia = "MERCEARIA NOVA", Cnpj = "11444777000161" }));
            // The new client has no city: the order's city list offers the others.
            var clientes = Vm<EscolheClientePageViewModel>(await AppHost.Show<EscolheClientePage>(() => Vm<MenuPageViewModel>(menu).NovoPedidoCommand.Execute(null)));
            await AppHost.Until(() => clientes.Lista.Count > 0);
            // Opens the city filter from the client list.
            var cidades = Vm<PesquisarPageViewModel>(await AppHost.Show<PesquisarPage>(() => clientes.ListaCidadesCommand.Execute(null)));
            // "Todas as Cidades" comes first, followed by the cities of the other clients.
            Assert.Equal(new[] { "Todas as Cidades", "RIO DE JANEIRO", "SAO PAULO", "CAMPINAS" }, cidades.Lista.Values);
            // Picking the first row, all cities, returns to the client list.
            await AppHost.Show<EscolheClientePage>(() => cidades.SelecionaItemCommand.Execute(new ListViewExTappedParam { Item = cidades.Lista.First() }));
            await AppHost.Show<MenuPage>(() => Voltar());
            // Takes the standard order for the new client and opens the pending tab with it.
            var pedidos = await Pendentes(await TirarPedido(menu, novo.Id), 1);

            await AppHost.OnLoop(() => pedidos.SyncPedidosCommand.Execute());
            // The send is refused because an order's client has not been synced yet.
            await Dialogo("Existe pedidos com cliente novo que não foi sincronizado");

            Assert.False(Pedido(101).IsSync);
            // Asks the server for order 101 of branch 1 and seller 1; an empty JSON array shows it
            // never arrived.
            var servidor = await new System.Net.Http.HttpClient().GetStringAsync(VelmeLia.Core.Models.Config.WebServiceUrl + "VendasMobile.wso/ExportaPedidos/JSON/?iNroFil=1&iNroPed=101&iVendedorId=1");
            Assert.Equal("[]", servidor);
        }
    }
}
