/*
 * Backs the main page: it forwards a new-order request to the router service and asks the user to
 * confirm before closing the application.
 */
using System;
using System.Windows.Input;
using VelmeLia.Database.Collections;
using VelmeLia.Interfaces;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace VelmeLia.ViewModels
{
    public class MainPageViewModel : ViewModelBase
    {
        readonly IApplicationUtils _applicationUtils;
        readonly IPageDialogService _dialogService;
        private readonly IRouterService _routerService;

        public ICommand NewPedidoCommand { get; set; }

        public MainPageViewModel(IRouterService routerService, IApplicationUtils applicationUtils, IPageDialogService dialogService) : base()
        {
            NewPedidoCommand = new Command(NewPedido);
            _dialogService = dialogService;
            _applicationUtils = applicationUtils;
            _routerService = routerService;
        }

        /// <summary>
        /// Which page opens and how the order is prepared is left to the router service.
        /// </summary>
        public async void NewPedido()
        {

            await _routerService.NovoPedido();
        }

        /// <summary>
        /// Exits only when the user picks "Sim"; answering "Não" leaves the app running.
        /// </summary>
        public async void BackButton()
        {
            var response = await _dialogService.DisplayAlertAsync("", "Tem certeza que deseja sair?", "Sim", "Não");

            if (response)
            {
                _applicationUtils.ExitApplication();
            }
        }

    }
}
