/*
 * Backs the menu tab, exposing navigation commands, flags for which data sets have sync alerts,
 * and the month's sales measured against a goal for a progress bar. Prism marks the tab active
 * through IActiveAware. Each change of IsActive raises IsActiveChanged and refreshes the branch
 * name, and becoming active triggers Load. Load recomputes the totals, flags, goal and progress on
 * a background task. Company and user details are read from the shared AuthService state, so those
 * properties need a logged-in session, and the constructor waits for the company list to decide
 * whether several branches exist.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism;
using Prism.Commands;
using Prism.Navigation;
using Prism.Navigation.TabbedPages;
using Prism.Services;
using VelmeLia.Core.Models;
using VelmeLia.Core.Services;
using VelmeLia.Database.Collections;
using VelmeLia.Interfaces;
using Xamarin.Forms;

namespace VelmeLia.ViewModels
{
    public class MenuPageViewModel : ViewModelBase, IActiveAware
    {
        public ICommand NovoPedidoCommand { get; set; }
        public ICommand SincronizarCommand { get; set; }
        public ICommand PedidoCommand { get; set; }
        public ICommand ConsultaCommand { get; set; }
        public ICommand ConfigurarCommand { get; set; }
        public ICommand NovoClienteCommand { get; set; }
        public ICommand ConsultaClienteCommand { get; set; }
        public ICommand ConsultaProdutosCommand { get; set; }
        public ICommand SincronizacoesCommand { get; set; }
        public ICommand SairCommand { get; set; }
        public ICommand AbrirPedidosPendentesCommand { get; set; }
        public ICommand DashboardCommand { get; set; }
        public ICommand NovaComandaCommand { get; set; }

        double _goal;
        public double Goal
        {
            get => _goal;
            set => SetProperty(ref _goal, value);
        }

        PedidosService _pedidosService;
        IRouterService _routerService;
        AlertService _alertService;
        EmpresaService _empresaService;
        GoalService _goalService;

        /// <summary>
        /// Throws when AuthService has no company, so it may only be read after login has set one.
        /// </summary>
        public bool CadastraClienteNovo
        {
            get
            {
                if (AuthService.Empresa == null)
                {
                    throw new Exception("Empresa Null");
                }
                return AuthService.Empresa.ExibeAddNovoCliente;
            }
        }

        bool _variasFiliais;
        public bool VariasFiliais
        {
            get
            {
                return _variasFiliais;
            }
            set
            {
                SetProperty(ref _variasFiliais, value);
            }
        }

        VendaTotais _totalMensal;
        public VendaTotais TotalMensal
        {
            get => _totalMensal;
            set => SetProperty(ref _totalMensal, value);
        }

        /// <summary>
        /// Reads AuthService.Usuario directly, so a logged-in user must exist whenever this is
        /// bound.
        /// </summary>
        public string UsuarioNome => AuthService.Usuario.Nome;

        bool _isActive;
        public event EventHandler IsActiveChanged;

        public bool IsActive
        {
            get => _isActive;
            // Prism calls the callback only when the value actually changes, so setting the same
            // value twice does not reload.
            set => SetProperty(ref _isActive, value, RaiseIsActiveChanged);
        }

        bool _syncClientes;
        public bool SyncClientes
        {
            get => _syncClientes;
            set => SetProperty(ref _syncClientes, value);
        }
        bool _syncProdutos;
        public bool SyncProdutos
        {
            get => _syncProdutos;
            set => SetProperty(ref _syncProdutos, value);
        }
        bool _syncFormaPag;
        public bool SyncFormaPag
        {
            get => _syncFormaPag;
            set => SetProperty(ref _syncFormaPag, value);
        }
        bool _syncPedidos;
        public bool SyncPedidos
        {
            get => _syncPedidos;
            set => SetProperty(ref _syncPedidos, value);
        }
        bool _syncClientesNovos;
        public bool SyncClientesNovos
        {
            get => _syncClientesNovos;
            set => SetProperty(ref _syncClientesNovos, value);
        }
        /// <summary>
        /// Has no backing field; RaiseIsActiveChanged raises its change notice so a switched branch
        /// shows on the next activation.
        /// </summary>
        public string FilialNome => AuthService.Empresa.Nome;

        double _total;
        public double Total
        {
            get => _total;
            set => SetProperty(ref _total, value);
        }

        float _progress;
        public float Progress
        {
            get => _progress;
            set => SetProperty(ref _progress, value);
        }

        public MenuPageViewModel(
            INavigationService navigationService,
            IRouterService routerService,
            EmpresaService empresaService,
            PedidosService pedidosService,
            GoalService goalService,
            AlertService alertService) : base(navigationService)
        {
            _pedidosService = pedidosService;
            _routerService = routerService;
            _alertService = alertService;
            _empresaService = empresaService;
            _goalService = goalService;

            NovoPedidoCommand = new Command(NovoPedido);
            ConsultaCommand = new Command(Consulta);
            ConfigurarCommand = new Command(Configurar);
            NovoClienteCommand = new Command(NovoCliente);
            ConsultaClienteCommand = new Command(ConsultaCliente);
            ConsultaProdutosCommand = new Command(ConsultaProdutos);
            SincronizacoesCommand = new Command(Sincronizacoes);
            SairCommand = new Command(Sair);
            AbrirPedidosPendentesCommand = new Command(AbrirPedidosPendentes);
            DashboardCommand = new Command(Dashboard);
            NovaComandaCommand = new Command(NovaComanda);

            // Blocks until the company list is loaded, so the constructor finishes only once
            // VariasFiliais is known; a failed load surfaces as an exception from Wait.
            var empresas = _empresaService.Get();
            empresas.Wait();

            // True only when there is more than one company to switch between.
            VariasFiliais = empresas.Result.Count > 1;
        }

        private async void NovaComanda()
        {
            // Starts a fresh order in the shared orders service before ComandaPage opens, so that
            // page works on the new order.
            _pedidosService.NovoPedido();
            await NavigationService.NavigateAsync("ComandaPage");
        }

        private async void Load()
        {
            // Runs on a worker thread; the IsActive check inside means a tab deactivated before
            // the task starts skips the refresh.
            await Task.Run(async () =>
            {
                if (IsActive)
                {
                    TotalMensal = _pedidosService.TotalVendasMensaisMesAtual();

                    SyncClientes = _alertService.IsSincClientes();
                    SyncProdutos = _alertService.IsSincProdutos();
                    SyncFormaPag = _alertService.IsSincFormaPag();
                    SyncPedidos = _alertService.IsSincPedidos();
                    SyncClientesNovos = _alertService.IsSincClientesNovos();

                    // The month's goal is fetched once, when online; GetGoal shows the first one
                    // stored, so fetching it again on each activation only added rows.
                    if (_goalService.GetGoal() == null)
                    {
                        try
                        {
                            await _goalService.CachedData();
                        }
                        catch (Exception)
                        {
                        }
                    }
                    // A missing goal counts as 0.
                    Goal = _goalService.GetGoal()?.GoalValue ?? 0;
                    Total = TotalMensal.Valor;
                    // Progress is the fraction of the goal reached, for example Total 1500 and
                    // Goal 3000 give 0.5; a zero goal gives 0 instead of dividing by zero, and
                    // sales above the goal give values over 1.
                    Progress = Goal > 0 ? (float)(Total / Goal) : 0;
                }
            });
        }

        /// <summary>
        /// Notifies listeners first, then refreshes FilialNome; only activation, not deactivation,
        /// loads data.
        /// </summary>
        protected virtual void RaiseIsActiveChanged()
        {
            IsActiveChanged?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged("FilialNome");

            if (IsActive)
            {
                Load();
            }
        }

        public async void NovoPedido()
        {
            // As in NovaComanda, the shared order is reset before the client-choice page opens.
            _pedidosService.NovoPedido();
            await NavigationService.NavigateAsync("EscolheClientePage");
        }

        /// <summary>
        /// These handlers leave page choice and any setup to the router service.
        /// </summary>
        public async void Consulta()
        {
            await _routerService.ConsultaPedido();
        }

        public async void NovoCliente()
        {
            await _routerService.CadastroCliente();
        }

        public async void Configurar()
        {
            await _routerService.ConfigurarVendas();
        }

        public async void ConsultaCliente()
        {
            await _routerService.ConsultarClientes();
        }

        public async void ConsultaProdutos()
        {
            await _routerService.ConsultarProdutos();
        }

        public async void Sincronizacoes()
        {
            await _routerService.Sincronizacoes();
        }

        public async void AbrirPedidosPendentes()
        {
            // Switches to the PedidosPage tab instead of pushing a new page.
            await NavigationService.SelectTabAsync("PedidosPage");
        }

        public async void AbrirPromocoes()
        {
            await NavigationService.SelectTabAsync("PromocaoPage");
        }

        public async void Sair()
        {
            // Session state is cleared first, then the absolute route replaces the whole stack
            // with the welcome page.
            AuthService.Sair();

            await NavigationService.NavigateAsync("/NavigationPage/WelcomePage");
        }

        public async void Dashboard()
        {
            await _routerService.Dashboard();
        }
    }
}
