using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Acr.UserDialogs;
using Prism.Navigation;
using VelmeLia.Core.Services;
using VelmeLia.Database.Collections;
using Xamarin.Forms;

namespace VelmeLia.ViewModels
{
    /// <summary>
    /// Last step of the order: shows the order the pedidos service holds (client, items, payment
    /// terms, the bMindy choices and the total), opens any step again in its edit mode, and saves
    /// the order before going back to the home.
    /// </summary>
    public class ResumoPedidoPageViewModel : ViewModelBase
    {
        private PedidosService _pedidosService;
        private IUserDialogs _dialogs;
        private Pedidos _pedido;
        private List<Itens> _itens;
        private double _total;

        public ICommand EditarCommand { get; }
        public ICommand SalvarCommand { get; }

        public Pedidos Pedido { get => _pedido; set => SetProperty(ref _pedido, value); }
        public List<Itens> Itens { get => _itens; set => SetProperty(ref _itens, value); }
        public double Total { get => _total; set => SetProperty(ref _total, value); }

        /// <summary>
        /// Establishment, payment method, option and type are chosen only in bMindy companies.
        /// </summary>
        public bool IsMindy => AuthService.Empresa.isMindy;

        public ResumoPedidoPageViewModel(INavigationService navigationService, PedidosService pedidosService, IUserDialogs dialogs) : base(navigationService)
        {
            _pedidosService = pedidosService;
            _dialogs = dialogs;
            EditarCommand = new Command<string>(Editar);
            SalvarCommand = new Command(Salvar);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Also on the way back from a step opened for editing, which changed the order in the
            // service: the same order, so its change is raised by hand.
            Pedido = _pedidosService.Pedido;
            RaisePropertyChanged(nameof(Pedido));
            Itens = Pedido.Itens.ToList();
            Total = Pedido.Total;
        }

        /// <summary>
        /// The parameter is the step's page name; in edit mode the step comes back here once
        /// chosen.
        /// </summary>
        private async void Editar(string pagina)
        {
            var param = new NavigationParameters();
            param.Add("isEdit", true);
            await NavigationService.NavigateAsync(pagina, param);
        }

        private async void Salvar()
        {
            _dialogs.ShowLoading("Salvando pedido...");
            await _pedidosService.SalvarPedido();
            _dialogs.HideLoading();
            await NavigationService.NavigateAsync("/NavigationPage/MainPage");
        }
    }
}
