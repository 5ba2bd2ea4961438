/*
 * Offers four fixed payment methods and records the tapped one as the order's MeioPagamento in
 * PedidosService. Without isEdit it continues to the option page; with isEdit true it goes back,
 * so only this field is changed.
 */
using Acr.UserDialogs;
using MvvmHelpers;
using Newtonsoft.Json;
using Prism.Common;
using Prism.Navigation;
using VelmeLia.Core.Services;
using VelmeLia.Database.Collections;
using VelmeLia.Models;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace VelmeLia.ViewModels
{
    public class EscolheFormaPagamentoPageViewModel : ViewModelBase
    {
        public ICommand EscolheCommand { get; set; }
        private PedidosService _pedidosService;
        private bool _mode;
        private IDictionary<string, string> _lista;
        public IDictionary<string, string> Lista { get => _lista; set => SetProperty(ref _lista, value); }

        public EscolheFormaPagamentoPageViewModel(INavigationService navigationService,
            PedidosService pedidosService) : base(navigationService)
        {
            EscolheCommand = new Command<ListViewExTappedParam>(Escolhe);
            _pedidosService = pedidosService;

            // Each single-letter key is the code stored on the order, and each value is the label
            // shown.
            Lista = new Dictionary<string, string>();
            Lista.Add("D", "Duplicata");
            Lista.Add("C", "Cheque(s)");
            Lista.Add("V", "A Vista");
            Lista.Add("P", "Pix");
        }


        public async override Task InitializeAsync(INavigationParameters parameters)
        {

            // A missing isEdit leaves the mode false, so the choice moves forward.
            if (parameters["isEdit"] != null)
            {
                _mode = (bool)parameters["isEdit"];
            }
        }

        public async void Escolhe(ListViewExTappedParam item)
        {
            // Tapping "Pix" stores Key "P" and Value "Pix", replacing any earlier method on the
            // order.
            _pedidosService.Pedido.MeioPagamento = new Database.Models.KeyValue()
            {
                Key = ((KeyValuePair<string, string>)item.Item).Key,
                Value = ((KeyValuePair<string, string>)item.Item).Value
            };
            
            if (!_mode)
            {
                await NavigationService.NavigateAsync("EscolheOpcaoPage");
            } else
            {
                await NavigationService.GoBackAsync();
            }
        }
    }
}
