/*
 * Loads the active payment conditions sorted by name, and records the tapped one on the order held
 * by PedidosService. InitializeAsync sets both the list and the isEdit mode before any choice. A
 * choice then moves forward in the order flow, or goes back when in edit mode.
 */
using Acr.UserDialogs;
using MvvmHelpers;
using Prism.Common;
using Prism.Navigation;
using VelmeLia.Core.Services;
using VelmeLia.Database.Collections;
using VelmeLia.Models;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace VelmeLia.ViewModels
{
    public class EscolheCondicaoPagamentoPageViewModel : ViewModelBase
    {
        private IUserDialogs _dialogs;
        public ICommand EscolheCondicaoCommand { get; set; }
        private PedidosService _pedidosService;
        private bool _mode;
        private FormasPagamentoService _formasPagamentoService;
        private IList<FormaPagamento> _lista;
        public IList<FormaPagamento> Lista { get => _lista; set => SetProperty(ref _lista, value); }

        public EscolheCondicaoPagamentoPageViewModel(INavigationService navigationService, 
           FormasPagamentoService formasPagamentoService,
            IUserDialogs dialogs,
            PedidosService pedidosService
            ) : base(navigationService)
        {
            EscolheCondicaoCommand = new Command(EscolheCondicao);
            _formasPagamentoService = formasPagamentoService;
            _dialogs = dialogs;
            _pedidosService = pedidosService;
            Lista = new ObservableCollection<FormaPagamento>();
        }


        public async override Task InitializeAsync(INavigationParameters parameters)
        {
            _dialogs.ShowLoading("Carregando lista de Formas de pagamento");
            try
            {
                var response = await _formasPagamentoService.Get(false);
                // Only entries whose Ativo is exactly "S" are listed; any other value, including
                // lower case, hides the condition.
                Lista = response.Where(f => f.Ativo == "S")
                    .OrderBy(f => f.Nome).ToList();
            }
            finally
            {
                // Hides the loading dialog also when the load fails.
                _dialogs.HideLoading();
            }
            // The mode is read only after the list has loaded, so a failed load leaves it unset.
            if (parameters["isEdit"] != null)
            {
                _mode = (bool)parameters["isEdit"];
            }
        }

        /// <summary>
        /// The parameter is the ListViewEx tap argument, and its Item is the tapped FormaPagamento.
        /// The condition is stored before navigating, so the next page already sees it.
        /// </summary>
        public async void EscolheCondicao(object item)
        {
            _pedidosService.AdicionarPagamento((FormaPagamento)((ListViewExTappedParam)item).Item);
            if (!_mode)
            {
                // Only a company with isMindy goes through the store-type step; others go
                // straight to the order summary.
                if (AuthService.Empresa.isMindy)
                {
                    await NavigationService.NavigateAsync("EscolheEstabelecimentoPage");
                }
                else
                {
                    await NavigationService.NavigateAsync("ResumoPedidoPage");
                } } else
            {
            await NavigationService.GoBackAsync();
            }
        }
    }
}
