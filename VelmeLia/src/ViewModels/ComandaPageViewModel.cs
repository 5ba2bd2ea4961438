using System.Windows.Input;
using Prism.Navigation;
using VelmeLia.Core.Services;
using Xamarin.Forms;

namespace VelmeLia.ViewModels
{
    /// <summary>
    /// Gives the order just started from the menu its comanda code, then goes on to pick the client
    /// as a plain order does. Orders with a comanda stay off the pending list and the sync alert.
    /// </summary>
    public class ComandaPageViewModel : ViewModelBase
    {
        private PedidosService _pedidosService;
        private string _comanda;

        public ICommand ContinuarCommand { get; }

        public string Comanda { get => _comanda; set => SetProperty(ref _comanda, value); }

        public ComandaPageViewModel(INavigationService navigationService, PedidosService pedidosService) : base(navigationService)
        {
            _pedidosService = pedidosService;

            ContinuarCommand = new Command(Continuar);
        }

        private async void Continuar()
        {
            _pedidosService.AdicionarComanda(Comanda);
            await NavigationService.NavigateAsync("EscolheClientePage");
        }
    }
}
