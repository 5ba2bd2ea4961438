/*
 * Offers two fixed store types and records the tapped one on the order held by PedidosService.
 * Without isEdit it continues to the payment-method page; with isEdit true it returns to the page
 * it came from, so a single choice can be edited alone.
 */
using Acr.UserDialogs;
using MvvmHelpers;
using Newtonsoft.Json;
using Prism.Common;
using Prism.Navigation;
using VelmeLia.Core.Services;
using VelmeLia.Database.Collections;
using VelmeLia.Database.Models;
using VelmeLia.Models;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace VelmeLia.ViewModels
{
    /// <summary>
    /// Store-type step, used only for isMindy companies: writes the chosen key and label to the
    /// order.
    /// </summary>
    public class EscolheEstabelecimentoPageViewModel : ViewModelBase
    {
        public ICommand EscolheCommand { get; set; }
        private PedidosService _pedidosService;
        private bool _mode;
        private IDictionary<string, string> _lista;
        public IDictionary<string, string> Lista { get => _lista; set => SetProperty(ref _lista, value); }

        public EscolheEstabelecimentoPageViewModel(INavigationService navigationService,
            PedidosService pedidosService) : base(navigationService)
        {
            EscolheCommand = new Command<ListViewExTappedParam>(Escolhe);
            _pedidosService = pedidosService;

            // The keys are the codes stored on the order, and the values are the labels shown.
            Lista = new Dictionary<string, string>();
            Lista.Add("S", "Supermercado");
            Lista.Add("A", "Atacado");

        }


        public async override Task InitializeAsync(INavigationParameters parameters)
        {

            // Only reads isEdit; when it is missing, the mode stays false and the flow moves
            // forward.
            if (parameters["isEdit"] != null)
            {
                _mode = (bool)parameters["isEdit"];
            }
        }

        public async void Escolhe(ListViewExTappedParam item)
        {
           
            // The tapped item is a pair from Lista. Tapping "Atacado" stores Key "A" and Value
            // "Atacado", replacing any earlier choice.
            _pedidosService.Pedido.Estabelecimento = new KeyValue()
                {
                    Key = ((KeyValuePair<string, string>)item.Item).Key,
                    Value = ((KeyValuePair<string, string>)item.Item).Value
                };

            if (!_mode)
            {
                await NavigationService.NavigateAsync("EscolheFormaPagamentoPage");
            }
            else
            {
                await NavigationService.GoBackAsync();
            }
        }
    }
}
