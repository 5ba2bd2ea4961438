/*
 * Drives the welcome screen, where two commands navigate to the login and settings pages. Each
 * arrival on the page refreshes local company data and then downloads logos, but only when a web
 * service URL is configured.
 */
using System;
using System.Windows.Input;
using Prism.Navigation;
using VelmeLia.Core.Services;
using VelmeLia.Interfaces;
using Xamarin.Forms;
using Acr.UserDialogs;
using VelmeLia.Core.Models;

namespace VelmeLia.ViewModels
{
	public class WelcomePageViewModel : ViewModelBase
    {
		public ICommand AbrirLoginCommand { get; set; }
		public ICommand AbrirConfiguracoesCommand { get; set; }

		private EmpresaService _empresaService;

		private IUserDialogs _dialogs;

		public WelcomePageViewModel(INavigationService navigationService, EmpresaService empresaService) : base(navigationService)
		{
			AbrirLoginCommand = new Command(AbrirLogin);
			AbrirConfiguracoesCommand = new Command(AbrirConfiguracoes);
			_empresaService = empresaService;
		}

		public override async void OnNavigatedTo(INavigationParameters parameters)
		{
			if (!String.IsNullOrEmpty(Config.WebServiceUrl))
			{
				// The update runs before the logo download, so a failed update also skips the
				// logos. Any exception is swallowed, which keeps the page usable without network
				// access.
				try
				{
					await _empresaService.UpdateDataLocal();
					await _empresaService.DownloadLogos();
				}
				catch (Exception)
				{
				}
			}
		}

		public async void AbrirLogin()
		{
			await NavigationService.NavigateAsync("LoginPage");
		}

		public async void AbrirConfiguracoes()
		{
			await NavigationService.NavigateAsync("SettingsPage");
		}
	}
}
