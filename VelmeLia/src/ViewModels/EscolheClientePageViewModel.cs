/*
 * Shows the customers the current user may sell to. The user can sort them, filter them by city
 * and search them, and the chosen one is handed to the order held by PedidosService. Every change
 * of order, filter or search reruns OnPesquisar. OnPesquisar loads through ClientesService, sorts
 * by TipoOrdenacao, filters by city and text, and replaces Lista. Choosing a customer first shows
 * its comments and debts. It then either opens the customer's titles or adds the customer to the
 * order and moves to product choice, or goes back when the isEdit navigation parameter was true.
 */
using Acr.UserDialogs;
using MvvmHelpers;
using MvvmHelpers.Interfaces;
using VelmeLia.Core.Services;
using VelmeLia.Database.Collections;
using VelmeLia.Exceptions;
using VelmeLia.Interfaces;
using VelmeLia.Services;
using PedidosService = VelmeLia.Core.Services.PedidosService;
using Syncfusion.Licensing;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace VelmeLia.ViewModels
{
    public class EscolheClientePageViewModel : ViewModelBase
    {
        private bool _isLoading;
        private IList<Clientes> _lista;
        private Clientes _clienteSelecionado;
        private bool _filtroOpen;
        private CidadesServices _cidadesServices;
        private PesquisaService _pesquisaService;
        private string _nomeCidade;
        public ICommand CloseCommand { get; set; }
        public ICommand EscolheClienteCommand { get; set; }
        public ICommand PesquisarCommand { get; }
        public ICommand FiltroCommand { get; }
        public ICommand UltimosPedidosCommand { get; }
        public ICommand MaisInformacaoCommand { get; }
        public ICommand ListaCidadesCommand { get; }
        public IAsyncCommand AplicarFiltroCommand { get; }
        public IAsyncCommand LimparFiltroCommand { get; }
        public ICommand TrocarOrdenacaoCommand { get; }
        public ICommand OnLoadCommand { get; }
        private readonly ClientesService _clientesService;
        private IUserDialogs _dialogs;
        private IRouterService _routerService;
        private readonly PedidosService _pedidosService;
        /// <summary>
        /// Sort order read by OnPesquisar: 1 sorts by code, 2 by Nome and 3 by Fantasia; any other
        /// value sorts by Fantasia then Nome.
        /// </summary>
        private int _tipoOrdenacao;
        private bool _filtroCodigoSelect;
        private bool _filtroRazaoSelect;
        private bool _filtroFantasiaSelect;
        /// <summary>
        /// City choices for the picker. They are built on the first ListaCidades call from the
        /// customers in Lista at that moment and reused afterwards; the empty key stands for all
        /// cities.
        /// </summary>
        private List<KeyValuePair<object, string>> _listaCidades;
        /// <summary>
        /// True only when the page was opened with isEdit true; a chosen customer then sends the
        /// user back instead of on to product choice.
        /// </summary>
        private bool _mode;

        public bool IsLoading { get => _isLoading; set => SetProperty(ref _isLoading, value); }
        public string Pesquisar { get; set; }
        public IList<Clientes> Lista { get => _lista; set => SetProperty(ref _lista, value); }
        public Clientes ClienteSelecionado { get => _clienteSelecionado; set => SetProperty(ref _clienteSelecionado, value); }
        public bool FiltroOpen { get => _filtroOpen; set => SetProperty(ref _filtroOpen, value); }
        /// <summary>
        /// An empty city shows the label "Todas as Cidades". OnPesquisar tests the field, not this
        /// label, so the label never becomes a filter value.
        /// </summary>
        public string NomeCidade { get => String.IsNullOrEmpty(_nomeCidade) ? "Todas as Cidades" : _nomeCidade; set => SetProperty(ref _nomeCidade, value); }
        public int TipoOrdenacao { get => _tipoOrdenacao; set => SetProperty(ref _tipoOrdenacao, value); }
        public bool FiltroCodigoSelect { get => _filtroCodigoSelect; set => SetProperty(ref _filtroCodigoSelect, value); }
        public bool FiltroRazaoSelect { get => _filtroRazaoSelect; set => SetProperty(ref _filtroRazaoSelect, value); }
        public bool FiltroFantasiaSelect { get => _filtroFantasiaSelect; set => SetProperty(ref _filtroFantasiaSelect, value); }

        public EscolheClientePageViewModel(ClientesService clientesService,
            PedidosService pedidosService,
            IRouterService routerService,
            CidadesServices cidadesServices,
            PesquisaService pesquisaService,
            IUserDialogs dialogs
            )
        {
            EscolheClienteCommand = new Command(EscolheCliente);
            _pedidosService = pedidosService;
            _clientesService = clientesService;
            _dialogs = dialogs;
            _routerService = routerService;
            PesquisarCommand = new Command(PesquisarAction);
            FiltroCommand = new Command(AbrirFiltro);
            ListaCidadesCommand = new Command(ListaCidades);
            AplicarFiltroCommand = new MvvmHelpers.Commands.AsyncCommand(AplicarFiltro);
            LimparFiltroCommand = new MvvmHelpers.Commands.AsyncCommand(LimparFiltro);
            TrocarOrdenacaoCommand = new Command(TrocarOrdenacao);
            OnLoadCommand = new Command(OnPesquisar);
            UltimosPedidosCommand = new Command<Clientes>(UltimosPedidos);
            MaisInformacaoCommand = new Command<Clientes>(MaisInformacao);
            IsLoading = true;
            FiltroOpen = false;
            _cidadesServices = cidadesServices;
            _pesquisaService = pesquisaService;
            // Stays empty until OnLoadCommand, a search, a filter or a sort change runs
            // OnPesquisar.
            Lista = new List<Clientes>();
            // Starts sorted by Fantasia with its toggle on, the same state LimparFiltro restores.
            TipoOrdenacao = 3;
            FiltroFantasiaSelect = true;

        }
        /// <summary>
        /// Opens a page for the customer passed as the command parameter, without touching the
        /// selection or the order; UltimosPedidos does the same.
        /// </summary>
        public async void MaisInformacao(Clientes cliente)
        {
           await _routerService.VisualizarCliente(cliente);
        }
        private async void UltimosPedidos(Clientes cliente)
        {
            await _routerService.UltimosPedidos(cliente);
        }
        /// <summary>
        /// The parameter is the order as text: "1", "2" or "3". The toggles of the other two orders
        /// are cleared, and the chosen order's toggle is left as the view set it. Other integer
        /// text clears no toggle and falls to the default sort in OnPesquisar. Text that is not an
        /// integer makes int.Parse throw.
        /// </summary>
        private async void TrocarOrdenacao(object ordem)
        {
            await Task.Run(() =>
            {
                if (ordem.ToString() == "1")
                {
                    FiltroFantasiaSelect = false;
                    FiltroRazaoSelect = false;
                }
                else if (ordem.ToString() == "2")
                {
                    FiltroFantasiaSelect = false;
                    FiltroCodigoSelect = false;
                }
                else if (ordem.ToString() == "3")
                {
                    FiltroCodigoSelect = false;
                    FiltroRazaoSelect = false;
                }
                TipoOrdenacao = int.Parse(ordem.ToString());
                _dialogs.ShowLoading("Carregando Lista...");
                OnPesquisar();
                _dialogs.HideLoading();
            });

            
        }
        /// <summary>
        /// Reruns the search in the background with the current city, order and text, then closes
        /// the filter panel.
        /// </summary>
        Task AplicarFiltro()
        {
            return Task.Run(() =>
            {
                _dialogs.ShowLoading("Carregando Lista...");
                OnPesquisar();
                FiltroOpen = false;
                _dialogs.HideLoading();
            });
        }
        /// <summary>
        /// Clearing sets the city to empty, which OnPesquisar treats as no city filter and
        /// NomeCidade shows as "Todas as Cidades", and the sort back to trade name with its
        /// toggle; the search text is kept.
        /// </summary>
        Task LimparFiltro()
        {
            return Task.Run(() =>
            {
                _dialogs.ShowLoading("Carregando Lista...");
                NomeCidade = "";
                TipoOrdenacao = 3;
                FiltroCodigoSelect = false;
                FiltroRazaoSelect = false;
                FiltroFantasiaSelect = true;
                OnPesquisar();
                _dialogs.HideLoading();
            });
        }
        private void SelecionaCidade(string cidade)
        {
            NomeCidade = cidade;
        }
        /// <summary>
        /// Lets the user pick a city from the names present in the list and reloads with it;
        /// picking the empty key clears the city filter.
        /// </summary>
        private async void ListaCidades()
        {
            if(_listaCidades == null)
            {
                // Grouping on the city name removes duplicates; each entry uses the name as both
                // key and label. A customer with no city name adds none: the empty key below is
                // the only one.
                _listaCidades = _lista.Select(s => s.NomeCidade).Where(c => !String.IsNullOrEmpty(c)).GroupBy(c => c).Select(c => new KeyValuePair<object, string>(c.Key, c.Key)).ToList();
                _listaCidades.Insert(0, new KeyValuePair<object, string>("", "Todas as Cidades"));
            }
            // ToDictionary meets no duplicate key, because grouping leaves one entry per city and
            // empty names are dropped before the single empty key is added.
            var dict = _listaCidades.ToDictionary(c => c.Key, c => c.Value);
            SelecionaCidade(await _pesquisaService.AbrirPesquisa<string>(dict));
            _dialogs.ShowLoading("Carregando Lista...");
            OnPesquisar();
            _dialogs.HideLoading();
        }
        private void AbrirFiltro()
        {
            FiltroOpen = !FiltroOpen;
        }


        /// <summary>
        /// A master user gets List() with no condition. Any other user gets customers whose
        /// Vendedores include the user's Id, plus customers with no sellers. Example: a customer
        /// with sellers 4 and 9 is shown to user 9 but not to user 5.
        /// </summary>
        public IEnumerable<Clientes> CarregarClientes()
        {
           if(AuthService.Usuario.IsMaster)
           {
                return _clientesService.List();
            } else
            {
                return _clientesService.List(c => c.Vendedores.Select(v => v.Id).Any(id => id == AuthService.Usuario.Id) || c.Vendedores.Count == 0);
            } 
        }
        /// <summary>
        /// Starts the search on a pool thread without awaiting it and without the loading dialog.
        /// </summary>
        private void PesquisarAction()
        {
            Task.Run(() =>
            {
                OnPesquisar();
            });
        }
        /// <summary>
        /// Builds Lista in three steps: sort, then city filter, then text search. Filtering after
        /// sorting keeps the sorted order, since Where keeps the order of its input.
        /// </summary>
        public void OnPesquisar()
        {
            var clientes = CarregarClientes();

           

            if (TipoOrdenacao == 1)
            {
             clientes =   clientes.OrderBy(l => l.Id).ThenBy(l => l.Nome).ThenBy(l => l.Fantasia).ToList();
            } else if(TipoOrdenacao == 2)
            {
                clientes = clientes.OrderBy(l => l.Nome).ThenBy(l => l.Fantasia).ThenBy(l => l.Id).ToList();
            } else if (TipoOrdenacao == 3)
            {
                clientes = clientes.OrderBy(l => l.Fantasia).ThenBy(l => l.Nome).ThenBy(l => l.Id).ToList();
            } else
            {
                clientes = clientes.OrderBy(l => l.Fantasia).ThenBy(l => l.Nome).ToList();
            }
            // The city must match exactly, case included; a customer with no city is dropped
            // whenever a city is chosen.
            if (!String.IsNullOrEmpty(_nomeCidade))
            {
                clientes = clientes.Where(l => l.NomeCidade == NomeCidade).ToList();
            }
            // Name, trade name and CNPJ match without regard to case, because both sides are
            // upper-cased. The Id matches as text. Example: "12" finds customer 112 and a trade
            // name "Loja 12". Null names and CNPJ are skipped.
            if (!String.IsNullOrEmpty(Pesquisar))
            {
                Lista = clientes.Where(l => (
                (l.Fantasia != null && l.Fantasia.ToUpper().Contains(Pesquisar.ToUpper()))
                || (l.Nome != null && l.Nome.ToUpper().Contains(Pesquisar.ToUpper()))
                || l.Id.ToString().Contains(Pesquisar)
                || (l.Cnpj != null && l.Cnpj.ToUpper().Contains(Pesquisar.ToUpper()))
                )).ToList();
            }
            else
            {
                Lista = clientes.ToList();
            }
        }
        /// <summary>
        /// Copies the selected customer and clears the selection before any dialog. A customer with
        /// IsNegative set is dropped with no message.
        /// </summary>
        public async void EscolheCliente() 
        {
            if(ClienteSelecionado != null)
            {
                var clienteSelecionado = ClienteSelecionado;
                ClienteSelecionado = null;
                if (clienteSelecionado.IsNegative)
                {
                    return;
                }
                bool verDetalhes = false;
                // Comments are only shown and acknowledged; they never stop the choice.
                if(!String.IsNullOrEmpty(clienteSelecionado.Comentarios))
                {
                    await _dialogs.AlertAsync(clienteSelecionado.Comentarios, "Aviso", "Fechar");
                }
                // If either debt is above zero, the user is asked. "Ver detalhes" opens the titles
                // and leaves this customer off the order; "Continuar" goes on as if there were no
                // debt. Example: DividaAtual 0 and DividaVencida 150 still ask, and both amounts
                // are shown as currency.
                if (clienteSelecionado.DividaAtual > 0 || clienteSelecionado.DividaVencida > 0)
                {
                   verDetalhes = await _dialogs.ConfirmAsync("Dívida em aberto: " + string.Format("{0:C}", clienteSelecionado.DividaAtual) + Environment.NewLine + 
                        "Dívida vencida: " + string.Format("{0:C}", clienteSelecionado.DividaVencida), "Aviso", "Ver detalhes", "Continuar");
                }
                if (verDetalhes)
                {
                    await _routerService.TitulosCliente(clienteSelecionado.Titulos);
                }
                else
                {
                    // If AdicionarCliente rejects the customer with ValidateExceptions, its
                    // message is shown and no navigation happens; other exceptions are not caught
                    // here.
                    try
                    {
                        _pedidosService.AdicionarCliente(clienteSelecionado);
                        if (!_mode)
                        {
                            await _routerService.EscolheProduto();
                        } else
                        {
                            await _routerService.BackRouter();
                        }
                    }
                    catch (ValidateExceptions ex)
                    {
                        await _dialogs.AlertAsync(ex.ErrorMessage, "Erro", "Fechar");
                    }
                }
            }
        }
        public async void Close()
        {
            await _routerService.BackRouter();
        }
        /// <summary>
        /// Only a present isEdit parameter changes the mode; without it the page keeps the forward
        /// flow.
        /// </summary>
        public override void OnNavigatedTo(Prism.Navigation.INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            if (parameters["isEdit"] != null)
            {
                _mode = (bool)parameters["isEdit"];
            }
        }
    }
}
