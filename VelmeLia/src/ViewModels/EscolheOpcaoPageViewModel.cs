/*
 * Offers two fixed options and records the tapped one as the order's Opcao in PedidosService.
 * Without isEdit it continues to the type page; with isEdit true it goes back, so only this field
 * is changed.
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
    public class EscolheOpcaoPageViewModel : ViewModelBase
    {
        public ICommand EscolheCommand { get; set; }
        private PedidosService _pedidosService;
        private bool _mode;
        private IDictionary<string, string> _lista;
        public IDictionary<string, string> Lista { get => _lista; set => SetProperty(ref _lista, value); }

        public EscolheOpcaoPageViewModel(INavigationService navigationService,
           PedidosService pedidosService) : base(navigationService)
        {
            EscolheCommand = new Command<ListViewExTappedParam>(Escolhe);
            _pedidosService = pedidosService;

            // The keys "1" and "3" are the codes stored on the order; there is no key "2".
            Lista = new Dictionary<string, string>();
            Lista.Add("1", "Opcão 01");
            Lista.Add("3", "Opção 03");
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
            // Tapping the second entry stores Key "3" with its label, replacing any earlier option
            // on the order.
            _pedidosService.Pedido.Opcao = new Database.Models.KeyValue()
            {
                Key = ((KeyValuePair<string, string>)item.Item).Key,
                Value = ((KeyValuePair<string, string>)item.Item).Value
            };
            if (!_mode)
            {
                await NavigationService.NavigateAsync("EscolheTipoPage");
            } else
            {
                await NavigationService.GoBackAsync();
            }
        }
    }
}
