/*
 * Collects the filters for an order query and hands them back to the calling page. Initialize
 * loads the clients in the background and builds the city list from them, and the search dialogs
 * then pick one client and one city from those lists. Aplicar requires at least one of the two
 * date ranges to be enabled, packs every filter into a FiltroConsulta and returns it as the
 * "filtro" navigation parameter. Cancelar goes back with no parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Prism.Navigation;
using VelmeLia.Core.Models;
using VelmeLia.Core.Services;
using VelmeLia.Database.Collections;
using VelmeLia.Helpers;
using VelmeLia.Models;
using VelmeLia.Services;
using Xamarin.Forms;

namespace VelmeLia.ViewModels
{
    public class FiltrosConsultaPageViewModel : ViewModelBase
    {
        private string _filtroCidade;
        private Clientes _filtroCliente;
        /// <summary>
        /// Each date range is used only when its flag is on; both flags start off and are toggled
        /// by UseChecked and UseCheckedFaturamento.
        /// </summary>
        private bool _isUseFiltroData;
        private DateTime _filtroDataIni;
        private DateTime _filtroDataFim;
        private bool _isUseFiltroDataFaturamento;
        private DateTime _filtroDataIniFaturamento;
        private DateTime _filtroDataFimFaturamento;
        private List<string> _listCidades;
        private IList<Clientes> _listCliente;
        /// <summary>
        /// Label texts shown for the current selections, kept separate from the filter values
        /// themselves.
        /// </summary>
        private string _nomeCliente;
        private string _nomeCidade;
        private bool _somenteAtualizados;
        private string _somenteBonificados;
        private ClientesService _clientesService;
        private PesquisaService _pesquisaService;
        private IUserDialogs _dialogs;

        #region "Public Properties"

        public string FiltroCidade { get => _filtroCidade; set => SetProperty(ref _filtroCidade, value); }
        public Clientes FiltroCliente { get => _filtroCliente; set => SetProperty(ref _filtroCliente, value); }
        public bool IsUseFiltroData { get => _isUseFiltroData; set => SetProperty(ref _isUseFiltroData , value); }

        public DateTime FiltroDataIni { get => _filtroDataIni; set => SetProperty(ref _filtroDataIni, value); }

        public DateTime FiltroDataFim { get => _filtroDataFim; set => SetProperty(ref _filtroDataFim, value); }

        public bool IsUseFiltroDataFaturamento { get => _isUseFiltroDataFaturamento; set => SetProperty(ref _isUseFiltroDataFaturamento , value); }

        public DateTime FiltroDataIniFaturamento { get => _filtroDataIniFaturamento; set => SetProperty(ref _filtroDataIniFaturamento, value); }

        public DateTime FiltroDataFimFaturamento { get => _filtroDataFimFaturamento; set => SetProperty(ref _filtroDataFimFaturamento, value); }

        public List<string> ListaCidades { get => _listCidades; set => SetProperty(ref _listCidades , value); }

        public IList<Clientes> ListCliente { get => _listCliente; set => SetProperty(ref _listCliente , value); }

        public string NomeCliente { get => _nomeCliente; set => SetProperty(ref _nomeCliente, value); }

        public string NomeCidade { get => _nomeCidade; set => SetProperty(ref _nomeCidade, value); }

        public bool SomenteAtualizados { get => _somenteAtualizados; set => SetProperty(ref _somenteAtualizados, value); }

        public string SomenteBonificados { get => _somenteBonificados; set => SetProperty(ref _somenteBonificados, value); }
        #endregion

        #region "Commands"

        public Command CancelarCommand { get; set; }
        public Command AplicarCommand { get; set; }
        public Command AbrirPesquisaClientesCommand { get; set; }
        public Command AbrirPesquisaCidadesCommand { get; set; }
        public ICommand UseCheckedCommand { get; set; }
        public ICommand UseCheckedFaturamentoCommand { get; set; }

        #endregion

        public FiltrosConsultaPageViewModel(INavigationService navigationService, ClientesService clientesService, PesquisaService pesquisaService, IUserDialogs dialogs) : base(navigationService)
        {
            // All four dates start at the moment the view model is built.
            FiltroDataIni = DateTime.Now;
            FiltroDataFim = DateTime.Now;
            FiltroDataIniFaturamento = DateTime.Now;
            FiltroDataFimFaturamento = DateTime.Now;
            _clientesService = clientesService;
            CancelarCommand = new Command(Cancelar);
            AplicarCommand = new Command(Aplicar);
            AbrirPesquisaClientesCommand = new Command(AbrirPesquisaClientes);
            AbrirPesquisaCidadesCommand = new Command(AbrirPesquisaCidades);
            UseCheckedCommand = new Command(UseChecked);
            UseCheckedFaturamentoCommand = new Command(UseCheckedFaturamento);
            _pesquisaService = pesquisaService;
            _dialogs = dialogs;

            // Placeholder labels shown until a client or city is picked.
            NomeCliente = "Nenhum cliente selecionado";
            NomeCidade = "Nenhuma cidade selecionada";
            SomenteBonificados = "Todos";
        }

        private void UseChecked()
        {
            IsUseFiltroData = !IsUseFiltroData;
        }

        private void UseCheckedFaturamento()
        {
            IsUseFiltroDataFaturamento = !IsUseFiltroDataFaturamento;
        }

        private async void Cancelar()
        {
            await NavigationService.GoBackAsync();
        }

        private async void Aplicar()
        {
            // At least one of the two date ranges must be enabled; otherwise the user is warned
            // and the page stays open.
            if (!IsUseFiltroData && !IsUseFiltroDataFaturamento)
            {
                await _dialogs.AlertAsync("A data de faturamento ou do lançamento precisa ser preenchida");
                return;
            }
            
            // Both ranges are passed along with their flags, so the receiver gets the dates even
            // for a disabled range.
            var filtroConsulta = new FiltroConsulta(
                IsUseFiltroData, FiltroDataIni, FiltroDataFim,
                IsUseFiltroDataFaturamento, FiltroDataIniFaturamento, FiltroDataFimFaturamento,
                FiltroCidade, FiltroCliente, SomenteAtualizados, SomenteBonificados
            );

            var paramsNavigation = new NavigationParameters();
            paramsNavigation.Add("filtro", filtroConsulta);
            // The calling page receives the filter through the "filtro" parameter of the back
            // navigation.
            await NavigationService.GoBackAsync(paramsNavigation);
        }

        private async void AbrirPesquisaClientes()
        {
            List<Pesquisar<Clientes>> pesquisa = new List<Pesquisar<Clientes>>();

            // Each client becomes a search entry titled by Nome with Fantasia as the description,
            // and the dialog returns the chosen entry's client.
            var ret = await DialogsHelper.Pesquisar<Clientes>
                ((from c in ListCliente
                  let cliente = new Pesquisar<Clientes>
                  {
                      Titulo = c.Nome,
                      Descricao = c.Fantasia,
                      Item = c
                  }
                  select cliente).ToList()
                );

            // A null result keeps the previous client and its label.
            if (ret != null)
            {
                FiltroCliente = ret;
                NomeCliente = FiltroCliente.Nome;
            }
        }

        private async void AbrirPesquisaCidades()
        {
            List<Pesquisar<string>> pesquisa = new List<Pesquisar<string>>();

            var ret = await DialogsHelper.Pesquisar<string>
                ((from c in ListaCidades
                  let cidade = new Pesquisar<string>
                  {
                      Titulo = c,
                      Item = c
                  }
                  select cidade).ToList()
                );

            // The result is assigned even when it is null, which clears both the city filter and
            // its label.
            FiltroCidade = ret;
            NomeCidade = ret;
        }

        /// <summary>
        /// Loading runs on a worker thread while the loading indicator is shown, and the indicator
        /// is hidden in finally even when listing fails.
        /// </summary>
        public override void Initialize(INavigationParameters parameters)
        {
            _ = Task.Run(() =>
            {
                _dialogs.ShowLoading("Carregando...");

                try
                {
                    var clientes = _clientesService.List();

                    // Cities come only from clients assigned to the logged-in user or with no
                    // sellers, grouped by name to remove duplicates and then sorted; for example,
                    // clients in B, A and B give [A, B].
                    var listCidade = (from s in clientes.Where(c => c.Vendedores.Exists(v => v.Id == AuthService.Usuario.Id) || c.Vendedores.Count == 0)
                                      group s by s.Cidade.Nome
                                      into a
                                      orderby a.Key
                                      select a.Key).ToList();

                    ListaCidades = listCidade;
                    // The client list itself is not filtered by seller.
                    ListCliente = clientes.ToList();
                }
                finally
                {
                    _dialogs.HideLoading();
                }
            });
        }
    }
}
