/*
 * Sets up the Prism application on the DryIoc container. Prism calls RegisterTypes before
 * OnInitialized, so the BsonMapper mappings, the two database connections, the services and the
 * page registrations all exist before the first navigation. Singletons share one instance across
 * all pages, while the plain Register calls hand each consumer a new one. OnInitialized then loads
 * the App.xaml resources and opens the Welcome page inside a navigation page.
 */
using System.IO;
using Acr.UserDialogs;
using LiteDB;
using Prism;
using Prism.DryIoc;
using Prism.Ioc;
using VelmeLia.Core.Services;
using VelmeLia.Core.Services.Interfaces;
using VelmeLia.Interfaces;
using VelmeLia.Services;
using VelmeLia.ViewModels;
using VelmeLia.Views;
using VelmeLia.Views.Comanda;
using VelmeLia.Views.BarcodeReader;
using Xamarin.Essentials;
using SQLite;
using Xamarin.Forms;
using PedidosService = VelmeLia.Core.Services.PedidosService;
using HttpService = VelmeLia.Core.Services.HttpService;

namespace VelmeLia
{
    /// <summary>
    /// The Prism application: opens the local database, registers the services and pages, and
    /// starts on the Welcome page.
    /// </summary>
    public partial class App : PrismApplication
    {
        /// <summary>
        /// The platform initializer lets each platform project add its own registrations to the
        /// same container.
        /// </summary>
        public App(IPlatformInitializer initializer) : base(initializer)
        {
        }

        /// <summary>
        /// This is async void because the override returns void, so an exception from the
        /// navigation is not returned to any caller.
        /// </summary>
        protected override async void OnInitialized()
        {
            // The App.xaml resources must be loaded before any page is created, or pages that look
            // up those resources would not find them.
            InitializeComponent();

            // The leading slash makes the navigation absolute, which replaces the whole stack;
            // WelcomePage becomes the root of a NavigationPage, so later pages push onto it. Both
            // names must be registered below.
            await NavigationService.NavigateAsync("/NavigationPage/WelcomePage");
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // LiteDB 5 hands out a type's mapping while it still lists its members (LiteDB 4 listed
            // them first), so pages loading at once could find a member missing: the stored types
            // are mapped here, before any page reads them.
            BsonMapper.Global.Entity<Database.Collections.Pedidos>();
            BsonMapper.Global.Entity<Database.Collections.Itens>();
            BsonMapper.Global.Entity<Database.Collections.Produtos>();
            BsonMapper.Global.Entity<Database.Collections.Precos>();
            BsonMapper.Global.Entity<Database.Collections.Clientes>();
            BsonMapper.Global.Entity<Database.Collections.Empresas>();
            // Vendedor and Rota live in Core.Models.Databases, not in Database.Collections, but
            // they are mapped the same way.
            BsonMapper.Global.Entity<Core.Models.Databases.Vendedor>();
            BsonMapper.Global.Entity<Core.Models.Databases.Rota>();
            // The file Settings backs up and restores.
            containerRegistry.RegisterInstance(new LiteDatabase(Path.Combine(FileSystem.AppDataDirectory, "IxtaroDb.db")));
            // Registered so that view models, such as the client form, receive IUserDialogs
            // through their constructors.
            containerRegistry.RegisterInstance(UserDialogs.Instance);
            // The SQLite-era order store the order-group page reads.
            containerRegistry.RegisterInstance(new SQLiteAsyncConnection(Path.Combine(FileSystem.AppDataDirectory, "IxtaroDb.db3")));

            // The aliases at the top bind HttpService and PedidosService to the
            // VelmeLia.Core.Services types, because VelmeLia.Services is imported as well.
            containerRegistry.RegisterSingleton<HttpService>();
            containerRegistry.RegisterSingleton<ICommunicationServices, CommunicationServices>();
            containerRegistry.RegisterSingleton<IDataService, DataService>();
            containerRegistry.RegisterSingleton<IUpdateService, UpdaterService>();
            containerRegistry.RegisterSingleton<IPromocaoService, PromocaoService>();
            containerRegistry.RegisterSingleton<IRotaService, RotaService>();
            // Registered without Singleton, so each resolve builds a new RouterService.
            containerRegistry.Register<IRouterService, RouterService>();

            // The services keep the current order and their cached lists, so every page shares
            // one of each.
            containerRegistry.RegisterSingleton<PedidosService>();
            containerRegistry.RegisterSingleton<VendedoresService>();
            containerRegistry.RegisterSingleton<EmpresaService>();
            containerRegistry.RegisterSingleton<ClientesService>();
            containerRegistry.RegisterSingleton<CidadesServices>();
            containerRegistry.RegisterSingleton<FormasPagamentoService>();
            containerRegistry.RegisterSingleton<BancoService>();
            containerRegistry.RegisterSingleton<GoalService>();
            containerRegistry.RegisterSingleton<AlertService>();
            containerRegistry.RegisterSingleton<LoginService>();
            containerRegistry.RegisterSingleton<MigrationService>();
            containerRegistry.RegisterSingleton<ProdutosService>();
            containerRegistry.RegisterSingleton<NovoPedidoService>();
            containerRegistry.RegisterSingleton<ErrorService>();
            containerRegistry.RegisterSingleton<PrinterService>();
            // PesquisaService and ConsultaCepService are likewise per consumer, so each view model
            // gets its own instance.
            containerRegistry.Register<PesquisaService>();
            containerRegistry.Register<ConsultaCepService>();

            // NavigationPage is registered so that the first segment of the startup navigation
            // path resolves.
            containerRegistry.RegisterForNavigation<NavigationPage>();
            // Without a view model type, Prism pairs each page with its view model by naming
            // convention, going from the Views namespace to ViewModels and adding the ViewModel
            // suffix.
            containerRegistry.RegisterForNavigation<WelcomePage>();
            containerRegistry.RegisterForNavigation<SettingsPage>();
            containerRegistry.RegisterForNavigation<LoginPage>();
            containerRegistry.RegisterForNavigation<MainPage>();
            containerRegistry.RegisterForNavigation<MenuPage>();
            containerRegistry.RegisterForNavigation<PedidosPage>();
            containerRegistry.RegisterForNavigation<PromocaoPage>();
            containerRegistry.RegisterForNavigation<PromocaoDetailsPage>();
            containerRegistry.RegisterForNavigation<SincronizacaoPage>();
            containerRegistry.RegisterForNavigation<ConfigurarVendasPage>();
            containerRegistry.RegisterForNavigation<PesquisarPage>();
            containerRegistry.RegisterForNavigation<ConsultaClientePage>();
            containerRegistry.RegisterForNavigation<VisualizarClientePage>();
            containerRegistry.RegisterForNavigation<CadastroClientePage>();
            containerRegistry.RegisterForNavigation<ClienteTitulosPage>();
            containerRegistry.RegisterForNavigation<ConsultaUtimosPedidosPage>();
            containerRegistry.RegisterForNavigation<ConsultaProdutosPage>();
            containerRegistry.RegisterForNavigation<VisualizarProdutoPage>();
            containerRegistry.RegisterForNavigation<RotaPage>();
            containerRegistry.RegisterForNavigation<DashboardPage>();
            // The page sits in Views.Comanda, its view model beside the others.
            containerRegistry.RegisterForNavigation<ComandaPage, ComandaPageViewModel>();
            containerRegistry.RegisterForNavigation<ImportarPedidoPage>();
            containerRegistry.RegisterForNavigation<ProdutoImageZoomPage>();
            containerRegistry.RegisterForNavigation<ApontamentosPage>();
            containerRegistry.RegisterForNavigation<FechamentoQrCodePage>();
            containerRegistry.RegisterForNavigation<ConfiguracoesPage>();
            containerRegistry.RegisterForNavigation<TestePage>();
            containerRegistry.RegisterForNavigation<InfoProdutoItemPage>();
            containerRegistry.RegisterForNavigation<AdicionarProdutoInfoPage>();
            // The navigation key is the class name alone, so pages in sub-namespaces such as
            // Views.Comanda are still reached by their bare name, and two pages sharing a class
            // name would clash.
            containerRegistry.RegisterForNavigation<PedidosGrupoPage>();
            containerRegistry.RegisterForNavigation<ConsultasPedidoPage>();
            containerRegistry.RegisterForNavigation<FiltrosConsultaPage>();
            containerRegistry.RegisterForNavigation<VisualizarPedidoPage>();
            containerRegistry.RegisterForNavigation<EscolheClientePage>();
            containerRegistry.RegisterForNavigation<EscolheProdutoPage>();
            containerRegistry.RegisterForNavigation<AdicionarProdutoPage>();
            // Its view model is not in a BarcodeReader namespace, so the naming rule misses it.
            containerRegistry.RegisterForNavigation<BarcodeReaderPage, BarcodeReaderPageViewModel>();
            containerRegistry.RegisterForNavigation<EscolheCondicaoPagamentoPage>();
            containerRegistry.RegisterForNavigation<EscolheEstabelecimentoPage>();
            containerRegistry.RegisterForNavigation<EscolheFormaPagamentoPage>();
            containerRegistry.RegisterForNavigation<EscolheOpcaoPage>();
            containerRegistry.RegisterForNavigation<EscolheTipoPage>();
            containerRegistry.RegisterForNavigation<ResumoPedidoPage>();
        }
    }
}
