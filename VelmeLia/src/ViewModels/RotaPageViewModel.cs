/*
 * Loads the logged-in salesperson's route entries for one weekday and offers actions on a chosen
 * client. The first load uses today's date from InitializeAsync. SelecionaDiaCommand reloads for
 * another day, and UpdateRotasCommand refreshes from the web before reloading. Every load runs
 * through CarregarDados, which stores the day in _dia, sets one weekday flag, sets the localized
 * day name and then filters the salesperson's Rotas into the bound list. ClienteEscolhidoCommand
 * reads RotaSelecionada to open the client, start an order or launch a map app.
 */
namespace VelmeLia.ViewModels {
    using Acr.UserDialogs;
    using Prism.Commands;
    using Prism.Mvvm;
    using Prism.Navigation;
    using VelmeLia.Core.Exceptions;
    using VelmeLia.Core.Interfaces;
    using VelmeLia.Core.Models.Databases;
    using VelmeLia.Core.Services;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Xamarin.Essentials;
    using Xamarin.Forms;

    public class RotaPageViewModel : ViewModelBase {

        #region PRIVATE FIELDS
        private IRotaService _rotaService;
        private IUserDialogs _dialogs;
        private PedidosService _pedidosService;
        private VendedoresService _vendedoresService;
        private INavigationService _navigationService;
        private IList<Rota> _rotas;
        /// <summary>
        /// DetermineDayOfWeek sets these seven flags so that exactly one is true after each load.
        /// </summary>
        private bool _isDomingo = false;
        private bool _isSegunda = false;
        private bool _isTerca = false;
        private bool _isQuarta = false;
        private bool _isQuinta = false;
        private bool _isSexta = false;
        private bool _isSabado = false;
        private string _diaDaSemanaNome;
        /// <summary>
        /// Day of the latest load, kept so UpdateRotas rebuilds the list for the day on screen;
        /// before the first load it holds the enum default, Sunday.
        /// </summary>
        private DayOfWeek _dia;
        private Rota _rotaSelecionada;
        #endregion

        #region PROPERTIES
        public ICommand UpdateRotasCommand { get; set; }

        public ICommand ClienteEscolhidoCommand { get; set; }

        public IList<Rota> Rotas {
            get { return _rotas; }
            set { SetProperty(ref _rotas, value); }
        }

        public bool IsDomingo {
            get { return _isDomingo; }
            set { SetProperty(ref _isDomingo, value); }
        }
        public bool IsSegunda {
            get { return _isSegunda; }
            set { SetProperty(ref _isSegunda, value); }
        }
        public bool IsTerca {
            get { return _isTerca; }
            set { SetProperty(ref _isTerca, value); }
        }
        public bool IsQuarta {
            get { return _isQuarta; }
            set { SetProperty(ref _isQuarta, value); }
        }
        public bool IsQuinta {
            get { return _isQuinta; }
            set { SetProperty(ref _isQuinta, value); }
        }
        public bool IsSexta {
            get { return _isSexta; }
            set { SetProperty(ref _isSexta, value); }
        }
        public bool IsSabado {
            get { return _isSabado; }
            set { SetProperty(ref _isSabado, value); }
        }

        public string DiaDaSemanaNome {
            get { return _diaDaSemanaNome; }
            set { SetProperty(ref _diaDaSemanaNome, value); }
        }

        public ICommand SelecionaDiaCommand { get; set; }

        public Rota RotaSelecionada {
            get { return _rotaSelecionada; }
            set { SetProperty(ref _rotaSelecionada, value); }
        }
        #endregion

        #region Ctor
        public RotaPageViewModel(INavigationService navigationService,
                                 IUserDialogs dialogs,
                                 IRotaService rotaService,
                                 VendedoresService vendedoresService,
                                 PedidosService pedidosService) {

            _rotaService = rotaService;
            _dialogs = dialogs;
            _pedidosService = pedidosService;
            _vendedoresService = vendedoresService;
            _navigationService = navigationService;

            UpdateRotasCommand = new Command(UpdateRotas);
            SelecionaDiaCommand = new Command<string>(SelecionaDia);
            ClienteEscolhidoCommand = new Command(ClienteEscolhido);
        }
        #endregion

        #region METODOS
        private async void ClienteEscolhido() {
            // With no selection nothing happens; choosing Fechar matches none of the three
            // branches and also ends without action.
            if (RotaSelecionada != null) {
                var action = await _dialogs.ActionSheetAsync("", "Fechar", "", null, new[] { "Visualizar Cliente", "Iniciar Pedido", "Abrir GPS" });

                if (action == "Visualizar Cliente") {
                    NavigationParameters nav = new NavigationParameters();
                    // The client goes into the parameters before the selection is cleared, because
                    // clearing sets RotaSelecionada to null and any later read of its Cliente
                    // would fail.
                    nav.Add("cliente", RotaSelecionada.Cliente);
                    RotaSelecionada = null;
                    await _navigationService.NavigateAsync("VisualizarClientePage", nav);
                } else if (action == "Iniciar Pedido") {
                    // A new order is created first and then given the selected client, both before
                    // the selection is cleared and before the product page opens.
                    _pedidosService.NovoPedido();
                    _pedidosService.AdicionarCliente(RotaSelecionada.Cliente);
                    RotaSelecionada = null;
                    await _navigationService.NavigateAsync("EscolheProdutoPage");
                } else if (action == "Abrir GPS") {
                    // A second sheet picks the map app; Cancelar matches neither branch, and this
                    // path leaves the selection set.
                    var maps = await _dialogs.ActionSheetAsync("Abrir em", "Cancelar", null, null, new[] { "Waze", "Google Maps" });
                    if (maps == "Google Maps") {
                        // Google Maps receives a structured placemark of street plus number, city
                        // and postal code, labelled with the client name; a failure from
                        // Map.OpenAsync is reported as an alert.
                        var location = new Placemark {
                            CountryName = "Brasil",
                            Thoroughfare = RotaSelecionada.Cliente.Endereco + ", " + RotaSelecionada.Cliente.Numero,
                            Locality = RotaSelecionada.Cliente.Cidade.Nome,
                            PostalCode = RotaSelecionada.Cliente.Cep,
                        };

                        var options = new MapLaunchOptions {
                            Name = RotaSelecionada.Cliente.Nome
                        };
                        try {
                            await Map.OpenAsync(location, options);
                        } catch (Exception e) {
                            await _dialogs.AlertAsync("Nenhum aplicativo de navegaçao foi encontrado", null, null, null);
                        }
                    } else if (maps == "Waze") {
                        try {
                            // Waze receives one free-text query of street, number, neighbourhood
                            // and city, appended to a Waze search link and opened through
                            // Launcher.
                            string endereco = RotaSelecionada.Cliente.Endereco + ", " + RotaSelecionada.Cliente.Numero + " - " + RotaSelecionada.Cliente.Bairro + " - "+RotaSelecionada.Cliente.Cidade.Nome;
                            await Launcher.OpenAsync("https://waze.com/ul?q=" + endereco);
                        } catch (Exception e) {
                            await _dialogs.AlertAsync("Nenhum aplicativo de navegaçao foi encontrado", null, null, null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// dia must be a DayOfWeek member name such as "Monday" or a numeric string such as "1";
        /// Enum.Parse throws on anything else.
        /// </summary>
        public async void SelecionaDia(string dia) {
            await CarregarDados((DayOfWeek) Enum.Parse(typeof(DayOfWeek), dia));
        }

        private void DetermineDayOfWeek(DayOfWeek day) {
            IsDomingo = day == DayOfWeek.Sunday;
            IsSegunda = day == DayOfWeek.Monday;
            IsTerca = day == DayOfWeek.Tuesday;
            IsQuarta = day == DayOfWeek.Wednesday;
            IsQuinta = day == DayOfWeek.Thursday;
            IsSexta = day == DayOfWeek.Friday;
            IsSabado = day == DayOfWeek.Saturday;
        }

        private void SetNameDayOfWeek(DayOfWeek day) {
            // The pt-BR culture is fixed, so the name is Portuguese whatever the device culture;
            // for example, Sunday gives "domingo", which becomes "Domingo".
            var culture = new System.Globalization.CultureInfo("pt-BR");

            var dayName = culture.DateTimeFormat.GetDayName(day);
            DiaDaSemanaNome = culture.TextInfo.ToTitleCase(dayName);
        }

        private async Task CarregarDados(DayOfWeek dia) {
            _dia = dia;
            DetermineDayOfWeek(dia);
            SetNameDayOfWeek(dia);
            await CarregarLista((int) _dia);
        }

        public override Task InitializeAsync(INavigationParameters parameters) {
            return CarregarDados(DateTime.Today.DayOfWeek);
        }

        private async Task CarregarLista(int dia) {
            // DayOfWeek numbers Sunday as 0, but here Sunday is compared as 7, which leaves 0 free
            // to mark entries for any day.
            if (dia == 0)
                dia = 7;

            var vendedor = (await _vendedoresService.Get(true)).Find(v => v.Id == AuthService.Usuario.Id);
            // Entries with DiaDaSemana 0 are kept on every day. For example, Sunday becomes 7 and
            // keeps entries with 7 or 0, while Monday stays 1 and keeps 1 or 0. ToList builds a
            // new list, so SetProperty sees a new reference and notifies the view.
            Rotas = vendedor.Rotas.Where(r => r.DiaDaSemana == dia || r.DiaDaSemana == 0).ToList();
        }

        /// <summary>
        /// Routes are first refreshed from the web service, then the list is rebuilt for the day
        /// currently shown. A failed refresh leaves the list as it was and says so.
        /// </summary>
        private async void UpdateRotas() {
            try {
                await _rotaService.UpdateFromWeb(AuthService.Usuario.Id);
                await CarregarLista((int)_dia);
            } catch (Exception e) {
                await _dialogs.AlertAsync("Não foi possível atualizar as rotas", null, null, null);
            }
        }
        #endregion
    }
}
