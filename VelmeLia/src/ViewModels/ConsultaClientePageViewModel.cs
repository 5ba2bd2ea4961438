using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Prism.Navigation;
using VelmeLia.Core.Services;
using VelmeLia.Database.Collections;
using VelmeLia.Interfaces;
using Xamarin.Forms;

namespace VelmeLia.ViewModels
{
    /// <summary>
    /// Client list with a search; the tapped client opens its detail page.
    /// </summary>
    public class ConsultaClientePageViewModel : ViewModelBase
    {
        private ClientesService _clientesService;
        private IRouterService _routerService;
        private List<Clientes> _clientes;
        private Clientes _clienteSelecionado;
        private string _pesquisa;

        public ICommand OnPesquisarCommand { get; }
        public ICommand EscolheClienteCommand { get; }

        public List<Clientes> Clientes { get => _clientes; set => SetProperty(ref _clientes, value); }
        public Clientes ClienteSelecionado { get => _clienteSelecionado; set => SetProperty(ref _clienteSelecionado, value); }
        public string Pesquisa { get => _pesquisa; set => SetProperty(ref _pesquisa, value); }
        public bool PermiteNovosClientes => AuthService.Empresa.ExibeAddNovoCliente;

        public ConsultaClientePageViewModel(ClientesService clientesService, IRouterService routerService)
        {
            _clientesService = clientesService;
            _routerService = routerService;

            OnPesquisarCommand = new Command(OnPesquisar);
            EscolheClienteCommand = new Command(EscolheCliente);
        }

        /// <summary>
        /// Trade name, legal name, code and CNPJ are matched against the search text, ignoring case.
        /// </summary>
        public void OnPesquisar()
        {
            var clientes = _clientesService.List().OrderBy(c => c.Fantasia).ThenBy(c => c.Nome);
            var pesquisa = Pesquisa?.ToUpper();

            Clientes = string.IsNullOrEmpty(pesquisa) ? clientes.ToList() : clientes.Where(c =>
                c.Fantasia.ToUpper().Contains(pesquisa)
                || c.Nome.ToUpper().Contains(pesquisa)
                || c.Id.ToString().Contains(pesquisa)
                || c.Cnpj.Contains(pesquisa)).ToList();
        }

        private async void EscolheCliente()
        {
            if (ClienteSelecionado != null)
            {
                var cliente = ClienteSelecionado;
                // Cleared so the same client can be tapped again on return.
                ClienteSelecionado = null;
                await _routerService.VisualizarCliente(cliente);
            }
        }

        /// <summary>
        /// Reloads on every arrival, so a client added or deleted meanwhile shows up at once.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            OnPesquisar();
        }
    }
}
