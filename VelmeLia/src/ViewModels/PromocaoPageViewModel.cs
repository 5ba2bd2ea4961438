/*
 * Lists active promotions, filtered by client and payment-form ids that can arrive as the
 * "cliente" and "formaPagamento" navigation parameters. The list is reloaded on every navigation
 * to the page. Choosing a promotion navigates to PromocaoDetailsPage and passes it as "promocao",
 * the key PromocaoDetailsPageViewModel reads.
 */
using Prism.AppModel;
using Prism.Common;
using Prism.Navigation;
using VelmeLia.Core.Models;
using VelmeLia.Core.Services.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace VelmeLia.ViewModels
{
    public class PromocaoPageViewModel : ViewModelBase
    {
        private IPromocaoService _promocaoService;

        /// <summary>
        /// Both filters start at 0 and keep their last value when a later navigation omits them.
        /// </summary>
        private int _clienteFilter;
        private int _formaPagamentoFilter;

        private bool _isLoading;

        private IList<Promocao> _promocoes;


        public ICommand OnLoadPageCommand { get; set; }
        public ICommand OpenDetailsCommand { get; set; }

        public bool IsLoading
        {
            get => _isLoading;
            set => SetProperty(ref _isLoading, value);
        }

        public IList<Promocao> Promocoes
        {
            get => _promocoes;
            set => SetProperty(ref _promocoes, value);
        }

        public PromocaoPageViewModel(INavigationService navigationService, IPromocaoService promocaoService) : base(navigationService)
        {
            OnLoadPageCommand = new Command(OnLoadPage);
            OpenDetailsCommand = new Command<Promocao>(OpenDetails);

            _promocaoService = promocaoService;

            // IsLoading stays true until the first OnLoadPage completes.
            IsLoading = true;
        }

        private void OpenDetails(Promocao promocao)
        {
            var parametros = new NavigationParameters
            {
                { "promocao", promocao }
            };

            // The navigation is started but not awaited.
            NavigationService.NavigateAsync("PromocaoDetailsPage", parametros);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            if (parameters != null)
            {
                // The field is updated only when the parameter is present and readable as an int.
                if (parameters.TryGetValue("cliente", out int cliente))
                {
                    _clienteFilter = cliente;
                }

                if (parameters.TryGetValue("formaPagamento", out int formaPagamento))
                {
                    _formaPagamentoFilter = formaPagamento;
                }
            }

            OnLoadPage();

        }


        /// <summary>
        /// The tab shows the active promotions each time it comes on screen.
        /// </summary>
        private void OnLoadPage()
        {
            // Ordering on a bool puts false before true, so promotions with IsAtivo false come
            // first.
            Promocoes = _promocaoService.PromocoesAtivas(_clienteFilter, _formaPagamentoFilter).OrderBy(p => p.IsAtivo).ToList();
            IsLoading = false;
        }
    }
}
