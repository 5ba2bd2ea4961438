/*
 * Drives the login screen. On arrival it runs any pending database migration, then loads the
 * companies and preselects the first one. The bound Login, Senha and EmpresaSelecionada values
 * then feed MakeLogin, which checks the credentials on a background task. It hops back to the main
 * thread either to show an error or to replace the navigation stack with the main page. Each of
 * these async flows pairs a ShowLoading at its start with a later HideLoading.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using DryIoc;
using VelmeLia.Core.Exceptions;
using VelmeLia.Core.Services;
using VelmeLia.Database.Collections;
using VelmeLia.Exceptions;
using Microsoft.AppCenter.Crashes;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace VelmeLia.ViewModels
{
    public class LoginPageViewModel : ViewModelBase
    {
        public LoginPageViewModel(
            INavigationService navigationService,
            IUserDialogs dialogs,
            LoginService loginService,
            VendedoresService vendedoresService,
            EmpresaService empresaService,
            Interfaces.IRouterService routerService,
            MigrationService migrationService
            ) : base(navigationService)
        {
            _navigationService = navigationService;
            _loginService = loginService;
            _vendedoresService = vendedoresService;
            _empresaService = empresaService;
            _dialogs = dialogs;
            _routerService = routerService;
            _migrationService = migrationService;

            // MakeLoginCommand has no can-execute delegate, so the button stays enabled and empty
            // fields are caught inside MakeLogin instead.
            AbrirSiteCommand = new Command(AbrirSite);
            MakeLoginCommand = new Prism.Commands.DelegateCommand(MakeLogin);
            OpenSettingsCommand = new Command(OpenSettings);
        }

        private INavigationService _navigationService = null;
        private LoginService _loginService;
        private VendedoresService _vendedoresService;
        private EmpresaService _empresaService;
        private IUserDialogs _dialogs;
        private Interfaces.IRouterService _routerService;
        private MigrationService _migrationService;

        private string _login;
        public string Login
        {
            get
            {
                return _login;
            }

            set
            {
                SetProperty(ref _login, value);
            }
        }
        private string _senha;
        public string Senha
        {
            get
            {
                return _senha;
            }

            set
            {
                SetProperty(ref _senha, value);
            }
        }

        public ICommand AbrirSiteCommand { get; set; }
        public Prism.Commands.DelegateCommand MakeLoginCommand { get; set; }

        ICommand _openSettingsCommand;
        public ICommand OpenSettingsCommand
        {
            get => _openSettingsCommand;
            set => SetProperty(ref _openSettingsCommand, value);
        }

        List<Empresas> _empresas;
        public List<Empresas> Empresas
        {
            get { return _empresas; }
            set { SetProperty(ref _empresas, value); }
        }

        Empresas _empresaSelecionada;
        public Empresas EmpresaSelecionada
        {
            get { return _empresaSelecionada; }
            set { SetProperty(ref _empresaSelecionada, value); }
        }

        bool _isLoading;
        public bool IsLoading
        {
            get => _isLoading;
            set => SetProperty(ref _isLoading, value);
        }

        public string Version => VersionTracking.CurrentVersion;
        public string Build => VersionTracking.CurrentBuild;

        private async void AbrirSite()
        {
            await Browser.OpenAsync("http://www.fornecedor.example", BrowserLaunchMode.External);
        }

        /// <summary>
        /// Both fields must be non-empty; a string of spaces passes, because only null and empty
        /// strings are rejected.
        /// </summary>
        public bool CanMakeLogin()
        {
            if (string.IsNullOrEmpty(Login) || string.IsNullOrEmpty(Senha))
                return false;

            return true;
        }

        public void MakeLogin()
        {
            // An empty message after the task means success; any text set below is shown as an
            // error and stops navigation.
            var message = "";

            _dialogs.ShowLoading("Fazendo login...");

            // The login call runs off the UI thread and MakeLogin returns at once without waiting
            // for it; the outcome is handled only in the finally block.
            Task.Run(async () =>
            {
                try
                {
                    if (!CanMakeLogin())
                        message = "Usuário e senha precisa estar preenchido.";
                    else
                        await _loginService.MakeLogin(Login, Senha, EmpresaSelecionada);
                }
                catch (LoginInvalidException e)
                {
                    // Invalid-login errors carry a user-facing DisplayMessage; any other exception
                    // falls through to its raw Message.
                    message = e.DisplayMessage;
                }
                catch (Exception e)
                {
                    message = e.Message;
                }
                finally
                {
                    // Alerts and navigation touch the UI, so they are posted back to the main
                    // thread; the loading dialog is hidden only after the alert closes or
                    // navigation finishes.
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        // On success the leading slash makes the route absolute in Prism, so the
                        // login page is replaced rather than left on the back stack.
                        if (!string.IsNullOrEmpty(message))
                            await _dialogs.AlertAsync(message, "Erro", "Fechar");
                        else
                            await _navigationService.NavigateAsync("/NavigationPage/MainPage");

                        _dialogs.HideLoading();
                    });
                }
            });
        }

        /// <summary>
        /// Migration runs first and outside the try, so the company load never starts against a
        /// database that still needs updating.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            //Verifica se precisa atualizar a base de dados
            if (MigrationService.IsNeedMigration())
            {
                _dialogs.ShowLoading("Atualizando Aplicação...");
                await _migrationService.Start();
                _dialogs.HideLoading();
            }

            try
            {
                _dialogs.ShowLoading("Carregando dados...");

                // Clears the previous list and selection before reloading, so a failed load leaves
                // nothing stale selected.
                EmpresaSelecionada = null;
                Empresas = null;

                // A failed load is caught below, so the page stays with no company listed.
                var empresas = await _empresaService.Get();
                Empresas = empresas;

                // The null-conditional count compares false for a null list, so only a non-empty
                // list gets its first company preselected.
                if (empresas?.Count > 0)
                {
                    EmpresaSelecionada = Empresas[0];
                }
            }
            catch (SemConexaoExceptions e)
            {
                // Only the no-connection error is reported to App Center; any other failure is
                // ignored and the page opens with no company listed.
                Crashes.TrackError(e);
            }
            catch (Exception e)
            {
            }
            finally
            {
                // Runs after success and after either caught failure, closing the dialog opened
                // above.
                _dialogs.HideLoading();
            }
        }

        public async void OpenSettings()
        {
            await _navigationService.NavigateAsync("SettingsPage");
        }
    }
}
