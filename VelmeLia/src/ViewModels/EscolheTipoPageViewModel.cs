/*
 * Offers three fixed order types (simple, bonus and exchange) and stores the chosen one on the
 * shared order in PedidosService. After the choice it either continues to the order summary or,
 * when the page was opened for editing, returns to the previous page.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Navigation;
using VelmeLia.Core.Services;
using Xamarin.Forms;
using VelmeLia.Models;
using VelmeLia.Database.Models;

namespace VelmeLia.ViewModels
{
    public class EscolheTipoPageViewModel : ViewModelBase
    {
        #region "Variabels"

        private PedidosService _pedidosService;
        /// <summary>
        /// Edit mode, set from the "isEdit" parameter in InitializeAsync; it stays false unless
        /// that parameter is true.
        /// </summary>
        private bool _mode;

        #endregion

        #region "Commands"
        public ICommand EscolheCommand { get; set; }

        #endregion

        #region "Properties"

        private IDictionary<string, string> _lista;


        public IDictionary<string, string> Lista { get => _lista; set => SetProperty(ref _lista, value); }


        #endregion

        public EscolheTipoPageViewModel(INavigationService navigationService, PedidosService pedidosService) : base(navigationService)
        {
            EscolheCommand = new Command<ListViewExTappedParam>(Escolhe);
            _pedidosService = pedidosService;
            // Keys are the codes stored in TipoOrcamento, and values are the labels shown to the
            // user.
            Lista = new Dictionary<string, string>();
            Lista.Add("S", "Simples");
            Lista.Add("B", "Bonificação");
            Lista.Add("T", "Troca");
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            if (parameters["isEdit"] != null)
                _mode = (bool)parameters["isEdit"];
        }

        public async void Escolhe(ListViewExTappedParam item)
        {
            // The list is bound to a dictionary, so each tapped item is a key/value pair.
            var tipo = (KeyValuePair<string, string>)item.Item;
            _pedidosService.Pedido.TipoOrcamento = new KeyValue { Key = tipo.Key, Value = tipo.Value };
            if (!_mode)
                await NavigationService.NavigateAsync("ResumoPedidoPage");
            else
                await NavigationService.GoBackAsync();


        }
    }
}
