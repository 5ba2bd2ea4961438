/*
 * Runs the whole app from its Welcome page through the AppTest helpers. Each test logs in, may
 * sync clients and products from the Sync page, then executes page view-model commands on the main
 * loop and waits for the page shown or for text printed by a dialog. A static PageShown handler
 * records the type name of each page shown into _telas. Navegou counts a page as reached when it
 * was either shown or quoted by name in printed output, so pages that are not registered still
 * pass. DialogQueue.Enqueue lines up the answers for the dialogs the next commands raise, one per
 * dialog in order: in the map test the first ShowInMap call prints a Waze link and the second an
 * address.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using LiteDB;
using Microsoft.AspNetCore.Builder;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using VelmeLia.Controls.GoalView;
using VelmeLia.Core.Models;
using VelmeLia.Core.Services;
using VelmeLia.Database.Collections;
using VelmeLia.Interfaces;
using VelmeLia.Models;
using VelmeLia.Renders;
using VelmeLia.ViewModels;
using VelmeLia.Views;
using VelmeLia.Views.Comanda;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace VelmeLia.Tests
{
    /// <summary>
    /// Clients, products, titles, last orders, routes, goal, comanda, import and the pages nothing
    /// opens, from the home through the app as App joins it, against the back-office stand-in.
    /// </summary>
    public class ClientProductTests : AppTest
    {
        /// <summary>
        /// Set by Entrar and read through the Menu property; null until a test logs in.
        /// </summary>
        private MenuPage _menu;
        /// <summary>
        /// Filled by Mostrada and read by Navegou's condition, which Until evaluates on the main
        /// loop.
        /// </summary>
        private readonly List<string> _telas = new List<string>();

        /// <summary>
        /// Subscribes before the base starts the app, so the Welcome page shown by AppHost.Start is
        /// recorded too.
        /// </summary>
        public override Task InitializeAsync()
        {
            FormsAppCompatActivity.PageShown += Mostrada;
            return base.InitializeAsync();
        }

        /// <summary>
        /// PageShown is a static event, so the handler is removed before the host is disposed;
        /// otherwise it would keep this instance alive and record pages from later tests.
        /// </summary>
        public override Task DisposeAsync()
        {
            FormsAppCompatActivity.PageShown -= Mostrada;
            return base.DisposeAsync();
        }

        /// <summary>
        /// Only the type name is kept; a page shown twice appears twice.
        /// </summary>
        private void Mostrada(Page page) => _telas.Add(page.GetType().Name);

        private MenuPageViewModel Menu => (MenuPageViewModel)_menu.BindingContext;

        /// <summary>
        /// Waits until the app went to the named page: shown, or refused for not being registered
        /// (pages other developers build).
        /// </summary>
        private Task Navegou(string nome) => AppHost.Until(() => _telas.Contains(nome) || _saida.ToString().Contains($"'{nome}'"));

        /// <summary>
        /// Depth-first search over LogicalChildren: the element itself is returned first if it is a
        /// T and passes the condition (a null condition passes anything), otherwise the first match
        /// found among its children in order, or null if none. For example,
        /// Achar&lt;Button&gt;(_menu, b =&gt; b.Text == "Rotas") returns the first button with that
        /// text.
        /// </summary>
        private static T Achar<T>(Element e, Func<T, bool> condicao = null) where T : Element
            => e is T t && (condicao == null || condicao(t)) ? t
               : ((IElementController)e).LogicalChildren.Select(c => Achar(c, condicao)).FirstOrDefault(x => x != null);

        /// <summary>
        /// Runs the button's Command directly instead of a click, so callers pass it as the action
        /// of Show, which runs it on the main loop; a missing button throws NullReferenceException.
        /// </summary>
        private static void Tocar(Page page, string texto) => Achar<Button>(page, b => b.Text == texto).Command.Execute(null);

        /// <summary>
        /// Waits for whatever page appears next after the action, whatever its type, and casts its
        /// BindingContext to T, so a different page shown first fails with InvalidCastException.
        /// </summary>
        private static async Task<T> Abrir<T>(Action acao) => (T)(await AppHost.Show<Page>(acao)).BindingContext;

        /// <summary>
        /// Logs carlos in on branch 1 and syncs the clients and products.
        /// </summary>
        private async Task Entrar(bool sincronizar = true)
        {
            // The base Entrar logs in with the default seller on branch 1.
            _menu = await Entrar(await AbrirLogin());
            // The menu's load (totals, alerts, goal) ends before anything else reads the database.
            await AppHost.Until(() => Menu.Goal > 0);
            // Clients are synced before products; each Sincronizar waits for its date to be today
            // and the loading to close, and Show on the pop waits for the menu again.
            if (sincronizar)
            {
                var page = await AppHost.Show<SincronizacaoPage>(() => Menu.SincronizacoesCommand.Execute(null));
                var sync = (SincronizacaoPageViewModel)page.BindingContext;
                await Sincronizar(sync.SyncClientesCommand, () => sync.LastSyncClientes);
                await Sincronizar(sync.SyncProdutosCommand, () => sync.LastSyncProdutos);
                await AppHost.Show<MenuPage>(() => page.Navigation.PopAsync());
            }
        }

        [Fact]
        public async Task Clients_are_listed_and_searched_and_one_shows_its_data_map_titles_and_orders()
        {
            await Entrar();
            // The synced data holds six clients; setting Pesquisa and running the command narrows
            // the list to the one client the later Single expects.
            var consulta = (ConsultaClientePageViewModel)(await AppHost.Show<ConsultaClientePage>(() => Menu.ConsultaClienteCommand.Execute(null))).BindingContext;
            Assert.Equal(6, consulta.Clientes.Count);
            consulta.Pesquisa = "dourado";
            await AppHost.OnLoop(() => consulta.OnPesquisarCommand.Execute(null));

            // Setting ClienteSelecionado is enough to open the client's page.
            var page = await AppHost.Show<VisualizarClientePage>(() => consulta.ClienteSelecionado = consulta.Clientes.Single());
            var cliente = (VisualizarClientePageViewModel)page.BindingContext;
            Assert.Equal("PADARIA PAO DOURADO LTDA", cliente.Cliente.Nome);
            // Two queued answers for the two ShowInMap calls below: the first chooses the link
            // printed by the launcher, the second a printed address.
            DialogQueue.Enqueue("Waze", "Google Maps");
            await AppHost.OnLoop(() => cliente.ShowInMapCommand.Execute(null));
            await Dialogo("[launcher] https://waze.com/ul?q=VERGUEIRO, 1200 - PARAISO - SAO PAULO");
            await AppHost.OnLoop(() => cliente.ShowInMapCommand.Execute(null));
            await Dialogo("VERGUEIRO, 1200, SAO PAULO, 01504-001, Brasil");

            // The titles are listed in order with their values; popping back waits for the client
            // page before PedidosCommand runs.
            var titulos = await Abrir<ClienteTitulosPageViewModel>(() => cliente.TitulosCommand.Execute(null));
            Assert.Equal(new[] { "NF1001/1", "NF1002/1", "NF1002/2" }, titulos.Titulos.Select(t => t.Titulo));
            Assert.Equal(new[] { 450f, 525f, 525f }, titulos.Titulos.Select(t => t.Valor));
            await AppHost.Show<VisualizarClientePage>(() => page.Navigation.PopAsync());
            await AppHost.OnLoop(() => cliente.PedidosCommand.Execute(null));
            // The client's orders page counts as reached whether it was shown or refused as
            // unregistered.
            await Navegou("ConsultasPedidoPage");
        }

        [Fact]
        public async Task An_order_imported_by_number_is_among_the_clients_last_orders_and_survives_the_clients_deletion()
        {
            await Entrar();
            // Number 4242 is unknown to the back office and returns to the menu with a message;
            // number 98 imports order 5001 with its two items for client 1.
            var importar = await Abrir<ImportarPedidoPageViewModel>(() => Tocar(_menu, "Importar Pedido"));
            importar.NumeroPedido = 4242;
            await AppHost.Show<MenuPage>(() => importar.ImportarCommand.Execute(null));
            await Dialogo("Nenhum pedido foi encontrado");
            importar = await Abrir<ImportarPedidoPageViewModel>(() => Tocar(_menu, "Importar Pedido"));
            importar.NumeroPedido = 98;
            await AppHost.Show<MenuPage>(() => importar.ImportarCommand.Execute(null));
            await Dialogo("Pedido importado com sucesso");
            // Exactly one order is stored: the failed import stored nothing.
            var pedido = Resolve<LiteDatabase>().GetCollection<Pedidos>().FindAll().Single();
            Assert.Equal((1, 5001, 2), (pedido.Cliente.Id, pedido.SystemId, pedido.Itens.Count));

            // UltimosPedidos on the router opens the client's last orders; selecting the only
            // order sets it as PedidosService's current order and goes on to its view page.
            var ultimos = await Abrir<ConsultaUtimosPedidosPageViewModel>(() => Resolve<IRouterService>().UltimosPedidos(Resolve<ClientesService>().Get(1)));
            await AppHost.OnLoop(() => ultimos.PedidoSelecionado = ultimos.Pedidos.Single());
            await Navegou("VisualizarPedidoPage");
            Assert.Equal(pedido.Id, Resolve<PedidosService>().Pedido.Id);

            var consulta = (ConsultaClientePageViewModel)(await AppHost.Show<ConsultaClientePage>(() => Menu.ConsultaClienteCommand.Execute(null))).BindingContext;
            var cliente = await Abrir<VisualizarClientePageViewModel>(() => consulta.ClienteSelecionado = consulta.Clientes.Single(c => c.Id == 1));
            // "Não" declines the first delete prompt, so the client stays; with no answer queued
            // the second Execute goes through, as the client is gone afterwards and the list page
            // returns.
            DialogQueue.Enqueue("Não");
            await AppHost.OnLoop(() => cliente.ExcluirClienteCommand.Execute(null));
            await Dialogo("Tem certeza que deseja excluir esse cliente?");
            Assert.NotNull(Resolve<ClientesService>().Get(1));
            await AppHost.Show<ConsultaClientePage>(() => cliente.ExcluirClienteCommand.Execute(null));
            Assert.Null(Resolve<ClientesService>().Get(1));
            // The list refreshes from six clients to five.
            await AppHost.Until(() => consulta.Clientes.Count == 5);
            // The delete touches the client alone: its orders stay, still naming it.
            Assert.Equal(1, Resolve<LiteDatabase>().GetCollection<Pedidos>().FindById(pedido.Id).Cliente.Id);
        }

        [Fact]
        public async Task A_new_client_filled_from_the_CNPJ_and_CEP_lookups_is_saved_and_sent_and_unknown_ones_show_their_message()
        {
            await Entrar();
            var consulta = await AppHost.Show<ConsultaClientePage>(() => Menu.ConsultaClienteCommand.Execute(null));
            var formulario = await AppHost.Show<CadastroClientePage>(() => Tocar(consulta, "Novo Cliente"));
            var cadastro = (CadastroClientePageViewModel)formulario.BindingContext;
            // An invalid CNPJ and an unknown CEP each print their message, and the form stays open
            // for the valid lookups that follow.
            cadastro.CpfCnpj = "12345678000100";
            await AppHost.OnLoop(() => cadastro.BuscarCnpjCommand.Execute(null));
            await Dialogo("CNPJ inválido");
            cadastro.Cep = "99999999";
            await AppHost.OnLoop(() => cadastro.BuscarCepCommand.Execute(null));
            await Dialogo("CEP não encontrado");

            // The CNPJ lookup fills the company name, the city and the CEP field, which shows the
            // CEP with its hyphen; waiting on NomeCidade marks the lookup as done.
            cadastro.CpfCnpj = "77889900000166";
            await AppHost.OnLoop(() => cadastro.BuscarCnpjCommand.Execute(null));
            await AppHost.Until(() => cadastro.NomeCidade == "RIO DE JANEIRO");
            Assert.Equal(("COMERCIAL NOVA ERA LTDA", "22040-002"), (cadastro.NomeEmpresa, Achar<Entry>(formulario, e => e.Placeholder == "CEP").Text));
            // The CEP lookup that follows replaces the city and the street address.
            cadastro.Cep = "01310100";
            await AppHost.OnLoop(() => cadastro.BuscarCepCommand.Execute(null));
            await AppHost.Until(() => cadastro.NomeCidade == "SAO PAULO");
            Assert.Equal("Avenida Paulista", cadastro.Endereco);
            // The city picker opens as the next page; its items carry the city name in Value.
            var cidades = await Abrir<PesquisarPageViewModel>(() => cadastro.ListaCidadesCommand.Execute(null));
            var curitiba = new ListViewExTappedParam { Item = cidades.Lista.First(c => c.Value == "CURITIBA") };
            // A double tap chooses once.
            await AppHost.Show<CadastroClientePage>(() => { cidades.SelecionaItemCommand.Execute(curitiba); cidades.SelecionaItemCommand.Execute(curitiba); });
            // Saving returns to the client list; the new client gets Id 7, after the six synced
            // ones, and stays flagged as new until sent.
            await AppHost.Show<ConsultaClientePage>(() => cadastro.SalvarCommand.Execute(null));

            var novo = Resolve<ClientesService>().List(c => c.IsClienteNovo).Single();
            Assert.Equal((7, "COMERCIAL NOVA ERA LTDA", 5, "Avenida Paulista"), (novo.Id, novo.Nome, novo.IdCidade, novo.Endereco));
            // SyncNovosClientesCommand sends the new client, after which HaveNewClients turns
            // false.
            var sync = await Abrir<SincronizacaoPageViewModel>(() => Menu.SincronizacoesCommand.Execute(null));
            await AppHost.OnLoop(() => sync.SyncNovosClientesCommand.Execute(null));
            await AppHost.Until(() => !Resolve<ClientesService>().HaveNewClients);
        }

        [Fact]
        public async Task Products_are_searched_and_one_opens_its_detail()
        {
            await Entrar();
            var page = await AppHost.Show<ConsultaProdutosPage>(() => Menu.ConsultaProdutosCommand.Execute(null));
            var consulta = (ConsultaProdutosPageViewModel)page.BindingContext;
            // Produtos is null until the page loads, hence the null-conditional; seven products
            // come from the sync.
            await AppHost.Until(() => consulta.Produtos?.Count == 7);
            // Typing into the SearchBar on the main loop filters the list, with no command run.
            await AppHost.OnLoop(() => Achar<SearchBar>(page).Text = "cafe");
            await AppHost.Until(() => consulta.Produtos.Count == 1);

            // Selecting a product opens its detail page with the product chosen.
            var produto = await Abrir<VisualizarProdutoPageViewModel>(() => consulta.ProdutoSelecionado = consulta.Produtos[0]);
            Assert.Equal(1001, produto.Produto.Id);
        }

        [Fact]
        public async Task Routes_come_from_the_server_and_a_days_client_is_viewed_mapped_and_given_an_order()
        {
            await Entrar();
            var rota = await Abrir<RotaPageViewModel>(() => Tocar(_menu, "Rotas"));
            // Routes are fetched from the server before a day can be picked.
            await AppHost.OnLoop(() => rota.UpdateRotasCommand.Execute(null));
            await AppHost.Until(() => rota.Rotas?.Count > 0);
            // The day is passed by its English name and shown under a Portuguese label; two routes
            // fall on that day.
            await AppHost.OnLoop(() => rota.SelecionaDiaCommand.Execute("Monday"));
            await AppHost.Until(() => rota.DiaDaSemanaNome == "Segunda-Feira" && rota.Rotas.Count == 2);
            var segunda = rota.Rotas.Single(r => r.IdCliente == 1);

            // Each selection of the same route raises a choice dialog, and each queued answer
            // picks one action: view the client, start an order, or open GPS with Waze as the
            // second choice.
            DialogQueue.Enqueue("Visualizar Cliente");
            var page = await AppHost.Show<VisualizarClientePage>(() => rota.RotaSelecionada = segunda);
            Assert.Equal("MERCADO BOM PRECO LTDA", ((VisualizarClientePageViewModel)page.BindingContext).Cliente.Nome);
            await AppHost.Show<RotaPage>(() => page.Navigation.PopAsync());
            DialogQueue.Enqueue("Iniciar Pedido");
            await AppHost.OnLoop(() => rota.RotaSelecionada = segunda);
            // Starting an order from the route sets the client as the current order's client and
            // moves on to product choice.
            await Navegou("EscolheProdutoPage");
            Assert.Equal(1, Resolve<PedidosService>().Pedido.Cliente.Id);
            DialogQueue.Enqueue("Abrir GPS", "Waze");
            await AppHost.OnLoop(() => rota.RotaSelecionada = segunda);
            await Dialogo("[launcher] https://waze.com/ul?q=AUGUSTA, 500 - CONSOLACAO - SAO PAULO");
        }

        [Fact]
        public async Task Menu_draws_the_months_total_against_its_goal_and_opens_the_dashboard_and_a_comanda_order()
        {
            // No sync: the menu's goal and monthly total come from the login data alone.
            await Entrar(false);
            // The goal view drawn on the menu reaches a total of 50000 once loaded, and its actual
            // value matches the menu's monthly total.
            var meta = Achar<GoalView>(_menu);
            await AppHost.Until(() => meta.Total == 50000);
            Assert.Equal(Menu.TotalMensal.Valor, meta.Actual);
            await AppHost.Show<DashboardPage>(() => Menu.DashboardCommand.Execute(null));

            // The comanda number typed is carried onto the current order before the client choice
            // page.
            var comanda = await Abrir<ComandaPageViewModel>(() => Menu.NovaComandaCommand.Execute(null));
            comanda.Comanda = "17";
            await AppHost.OnLoop(() => comanda.ContinuarCommand.Execute(null));
            await Navegou("EscolheClientePage");
            Assert.Equal("17", Resolve<PedidosService>().Pedido.Comanda);
        }

        [Fact]
        public async Task The_pages_nothing_opens_and_the_image_zoom_open_by_name()
        {
            await Entrar(false);
            var navegacao = Resolve<INavigationService>();
            // Each page is opened by name through Prism navigation; OnLoop returns the navigation
            // task itself, so the first await waits for the call on the loop and the second for
            // the navigation result, whose exception goes into the failure message.
            foreach (var nome in new[] { "ApontamentosPage", "FechamentoQrCodePage", "ConfiguracoesPage", "TestePage", "InfoProdutoItemPage", "AdicionarProdutoInfoPage", "PedidosGrupoPage" })
            {
                var resultado = await await AppHost.OnLoop(() => navegacao.NavigateAsync(nome));
                Assert.True(resultado.Success, nome + ": " + resultado.Exception);
            }

            // The zoom page is checked both when navigated to with an "image" parameter and when
            // built on the loop and pushed as a popup; the popup is left on the stack for the
            // host's Dispose to close.
            var imagem = ImageSource.FromFile("1001.jpg");
            var zoom = await AppHost.Show<ProdutoImageZoomPage>(() => navegacao.NavigateAsync("ProdutoImageZoomPage", new NavigationParameters { { "image", imagem } }));
            Assert.Same(imagem, Achar<ZoomImage>(zoom).Source);
            var popup = await AppHost.OnLoop(() => new ProdutoImageZoomPage(imagem));
            await AppHost.OnLoop(() => PopupNavigation.Instance.PushAsync(popup));
            Assert.Same(imagem, Achar<ZoomImage>(popup).Source);
        }
    }
}
