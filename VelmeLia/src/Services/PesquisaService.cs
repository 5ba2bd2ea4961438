/*
 * Opens a search page with a list of choices, waits for the user to pick one and returns the
 * picked entry's key.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Prism;
using Prism.Navigation;
using VelmeLia.ViewModels;
using Xamarin.Forms;

namespace VelmeLia.Services
{
    public class PesquisaService
    {
        private INavigationService _navigationService;

        public PesquisaService(INavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        /// <summary>
        /// Reads the page back from Application.Current.MainPage, so MainPage must be a
        /// NavigationPage whose current page is bound to a PesquisarPageViewModel. The picked key
        /// is cast to T, which throws if its type differs.
        /// </summary>
        public async Task<T> AbrirPesquisa<T>(Dictionary<object, string> lista)
        {
            var parameters = new NavigationParameters();
            parameters.Add("lista", lista);

            await _navigationService.NavigateAsync("PesquisarPage", parameters);
            var item = ((NavigationPage)Application.Current.MainPage).CurrentPage;

            var ret = await ((PesquisarPageViewModel)item.BindingContext).GetItem();

            await _navigationService.GoBackAsync();

            return (T)ret.Key;
        }
    }
}
