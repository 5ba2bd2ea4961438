/*
 * Drives the Core services directly, with no pages, against the back office that TestHome starts
 * on loopback, each test on a fresh LiteDB database from TestHome.NewDatabase. xUnit builds a new
 * instance of the class for every test, so InitializeAsync and DisposeAsync give each test its own
 * server and database. The Login helper chains the steps most tests need first: it fetches and
 * stores the companies, picks company 1 and logs the seller in through LoginService. The tests
 * then check the static AuthService and Config values that the login sets. Services built in a
 * test share the one HttpService, CommunicationServices and database, so what one service stores
 * another reads.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using LiteDB;
using Microsoft.AspNetCore.Builder;
using VelmeLia.Core.Exceptions;
using VelmeLia.Core.Models;
using VelmeLia.Core.Services;
using VelmeLia.Database.Collections;
using Xunit;

namespace VelmeLia.Tests
{
    /// <summary>
    /// The Core services against the back-office stand-in, as the Welcome, Login and Sync pages
    /// call them.
    /// </summary>
    public class BackOfficeSyncTests : IAsyncLifetime
    {
        private WebApplication _server;
        private LiteDatabase _db;
        /// <summary>
        /// One HttpService and one CommunicationServices per test instance, handed to every service
        /// the test builds.
        /// </summary>
        private readonly HttpService _http = new HttpService();
        private readonly CommunicationServices _communication = new CommunicationServices();

        /// <summary>
        /// The database is created before the server starts, and each test gets fresh copies of
        /// both.
        /// </summary>
        public async Task InitializeAsync()
        {
            _db = TestHome.NewDatabase();
            _server = await TestHome.StartBackOffice();
        }

        /// <summary>
        /// Disposes what InitializeAsync made: the database first, then the server is awaited down.
        /// </summary>
        public async Task DisposeAsync()
        {
            _db.Dispose();
            await _server.DisposeAsync();
        }

        /// <summary>
        /// The defaults are credentials the back office accepts; with another password MakeLogin
        /// throws LoginInvalidException before the company is returned, as the wrong-password test
        /// shows.
        /// </summary>
        private async Task<Empresas> Login(string login = "carlos", string senha = "1234")
        {
            // UpdateDataLocal fetches and stores the companies and Get reads them back, so First
            // throws if company 1 did not come from the back office.
            var empresas = new EmpresaService(_http, _db, null);
            await empresas.UpdateDataLocal();
            var empresa = (await empresas.Get()).First(e => e.Id == 1);
            // LoginService reads sellers through a VendedoresService on the same database, so the
            // sellers it stores are visible to later asserts.
            await new LoginService(new VendedoresService(_db, _http), _http).MakeLogin(login, senha, empresa);
            return empresa;
        }

        [Fact]
        public async Task Welcome_sync_stores_companies_and_their_logos()
        {
            // The logo file is checked in the cache directory under the name held in the stored
            // company's Logotipo.
            var empresas = new EmpresaService(_http, _db, null);
            await empresas.UpdateDataLocal();
            await empresas.DownloadLogos();

            var lista = await empresas.Get();
            Assert.Equal(2, lista.Count);
            Assert.True(lista.Single(e => e.Id == 2).isMindy);
            Assert.True(File.Exists(Path.Combine(Xamarin.Essentials.FileSystem.CacheDirectory, lista[0].Logotipo)));
        }

        [Fact]
        public async Task Login_takes_the_seller_from_the_back_office_and_refuses_a_wrong_password()
        {
            // The refused login runs first, so the test also shows that a failed attempt leaves
            // the next one free to succeed.
            await Assert.ThrowsAsync<LoginInvalidException>(() => Login(senha: "errada"));

            var empresa = await Login();

            Assert.Equal(1, AuthService.Usuario.Id);
            Assert.Same(empresa, AuthService.Empresa);
            // After login, Config.LastIdPedido holds the seller's IdMaxVendedor as the back office
            // sent it.
            Assert.Equal(AuthService.Usuario.IdMaxVendedor, Config.LastIdPedido);
            // The login stores three sellers, not only the one who logged in.
            Assert.Equal(3, _db.GetCollection<Core.Models.Databases.Vendedor>().Count());
            var vendedores = new VendedoresService(_db, _http);
            await vendedores.Get();
            // Delete removes the seller from the local store, and the following Get confirms that
            // seller 1 is no longer listed.
            vendedores.Delete(AuthService.Usuario);
            Assert.DoesNotContain(await vendedores.Get(), v => v.Id == 1);
        }

        [Fact]
        public async Task Sync_loads_products_orders_terms_banks_promotions_clients_goal_and_routes()
        {
            // Login runs first because the sync calls below run under the logged-in seller and
            // company.
            await Login();
            var pedidos = new PedidosService(_db, _http);
            var produtos = new VelmeLia.Services.ProdutosService(_db, _http, new EmpresaService(_http, _db, null));
            Assert.NotEmpty(await produtos.UpdateDataLocal());
            // Get(true) lists product 1007 while Get() leaves it out, and product 1001's prices
            // carry a company whose name is filled in.
            Assert.Contains(await produtos.Get(true), p => p.Id == 1001 && p.Precos.Any(pr => pr.Empresa.Nome != null));
            Assert.DoesNotContain(await produtos.Get(), p => p.Id == 1007);
            var updater = new UpdaterService();
            // Build returns an endpoint client for a loopback https base address.
            Assert.NotNull(_communication.Build<Core.Endpoints.Interfaces.IClienteEndpoint>("https://127.0.0.1/"));
            var clientes = new ClientesService(_db, pedidos, _http, _communication);
            var promocoes = new PromocaoService(_db, _communication);

            // UpdateDataLocal returns what it stored: three payment terms and two banks.
            Assert.Equal(3, (await new FormasPagamentoService(_db, _http).UpdateDataLocal()).Count);
            Assert.Equal(2, (await new BancoService(_db, _http).UpdateDataLocal()).Count);
            await updater.Run(promocoes);
            await updater.Run(clientes);
            // SyncPedidos reports success; of the back office's orders, 5001 is stored locally and
            // 5002 is not.
            Assert.True(await pedidos.SyncPedidos());
            Assert.Single(pedidos.Get(p => p.SystemId == 5001));
            Assert.Empty(pedidos.Get(p => p.SystemId == 5002));
            // CachedData fills the goal that GetGoal then returns for seller 1.
            var goals = new GoalService(_db, _communication);
            await goals.CachedData();

            Assert.Equal(2, promocoes.PromocoesAtivas(1, 1).Count());
            Assert.Single(promocoes.PromocoesAtivas(3, 1));
            Assert.Equal(6, clientes.List().Count());
            // The client sync stamps Config.LastSyncCliente with today's date.
            Assert.Equal(DateTime.Today, Config.LastSyncCliente.Date);
            Assert.Equal(1, goals.GetGoal().VendorId);

            var vendedores = new VendedoresService(_db, _http);
            // UpdateFromWeb(1) writes the routes into seller 1's stored record, which a fresh
            // VendedoresService then reads back.
            await new RotaService(vendedores, new DataService(_http)).UpdateFromWeb(1);
            Assert.NotEmpty((await vendedores.Get()).Single(v => v.Id == 1).Rotas);
        }

        [Fact]
        public async Task Orders_sent_get_their_system_numbers_and_a_refused_one_stays_pending()
        {
            // Product 1001 and clients 1 and 99 are inserted straight into the collections so the
            // orders refer to stored records; the back office accepts client 1's order and refuses
            // client 99's.
            var empresa = await Login();
            var produto = TestHome.Produto(1001, 1, 10, 50);
            _db.GetCollection<Produtos>().Insert(produto);
            _db.GetCollection<Clientes>().Insert(new[] { new Clientes { Id = 1 }, new Clientes { Id = 99 } });
            var service = new PedidosService(_db, _http);

            // NovoPedido starts a new current order in service.Pedido, the Adicionar calls fill
            // it, and SalvarPedido stores it.
            service.NovoPedido();
            service.AdicionarCliente(new Clientes { Id = 1 });
            service.AdicionarPagamento(new FormaPagamento { Id = 1 });
            service.AdicionarItem(new Itens { Produto = produto, Quantidade = 2, ValorUnitario = 10, ValorTotal = 20, ValorLiquido = 20 });
            await service.SalvarPedido();
            // The accepted order is captured here because the second NovoPedido replaces
            // service.Pedido.
            var aceito = service.Pedido;
            service.NovoPedido();
            service.AdicionarCliente(new Clientes { Id = 99 });
            service.AdicionarPagamento(new FormaPagamento { Id = 1 });
            service.AdicionarItem(new Itens { Produto = produto, Quantidade = 1, ValorLiquido = 10 });
            await service.SalvarPedido();

            // Only the unsynced orders are sent: here both saved ones.
            await service.EnviarPedidos(service.Get(p => !p.IsSync));

            // Ordered by local Id, the first order is the accepted one with a system number, and
            // the refused one keeps IsSync false and SystemId 0.
            var enviados = service.Get(p => true).OrderBy(p => p.Id).ToList();
            Assert.True(enviados[0].IsSync);
            Assert.True(enviados[0].SystemId > 0);
            Assert.False(enviados[1].IsSync);
            Assert.Equal(0, enviados[1].SystemId);

            // ImportarPedido fetches the accepted order by its local id and stores a copy under
            // Config.LastIdPedido. The copy keeps the same SystemId, its items total 2 × 10 = 20,
            // and the product description comes from the back office.
            Assert.True(await service.ImportarPedido(aceito.Id));
            var importado = service.Get(p => p.Id == Config.LastIdPedido).Single();
            Assert.Equal(enviados[0].SystemId, importado.SystemId);
            Assert.Equal(20, importado.Itens.Sum(i => i.ValorLiquido), 6);
            Assert.Equal("Produto 1001", importado.Itens[0].Produto.Descricao);
            // Order 5001 also holds product 1004, not stored here.
            Assert.True(await service.SyncPedidos());
        }

        [Fact]
        public async Task New_clients_are_sent_and_rekeyed_with_their_orders()
        {
            // A new client is created locally and an order is saved for it, which makes
            // HaveNewClients true.
            await Login();
            var pedidos = new PedidosService(_db, _http);
            var clientes = new ClientesService(_db, pedidos, _http, _communication);
            var novo = clientes.Create(new Clientes { Nome = "CLIENTE NOVO", IsAtivo = true, Cidade = new Cidades { Id = 1 } });
            pedidos.NovoPedido();
            pedidos.AdicionarCliente(novo);
            await pedidos.SalvarPedido();
            Assert.True(clientes.HaveNewClients);

            // SendNewClients replaces the client's local id with the back office's and rewrites
            // the Cliente.Id of the saved order to match; IsClienteNovo is cleared.
            await clientes.SendNewClients();

            var enviado = clientes.List().Single();
            Assert.NotEqual(novo.Id, enviado.Id);
            Assert.False(enviado.IsClienteNovo);
            Assert.Equal(enviado.Id, pedidos.Get(p => true).Single().Cliente.Id);
        }

        [Fact]
        public async Task Cnpj_and_cep_lookups_answer_from_the_configured_addresses()
        {
            // No login is needed: both lookups go to the addresses the app is configured with, and
            // only the first returned name and state are checked.
            var clientes = new ClientesService(_db, new PedidosService(_db, _http), _http, _communication);

            var cnpj = await clientes.ConsultaCNPJ("77889900000166");
            var cep = await new VelmeLia.Services.ConsultaCepService(_http).Get("01310100");

            Assert.StartsWith("COMERCIAL NOVA ERA", cnpj.Nome);
            Assert.Equal("SP", cep.Uf);
        }
    }
}
