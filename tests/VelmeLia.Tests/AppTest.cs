using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Prism.DryIoc;
using Prism.Ioc;
using VelmeLia.Core.Models;
using VelmeLia.ViewModels;
using VelmeLia.Views;
using Xunit;

namespace VelmeLia.Tests
{
    /// <summary>
    /// A test of the app as a user runs it: a fresh data folder, the back-office stand-in on
    /// loopback, the app started on its Welcome page, and what its dialogs print captured.
    /// </summary>
    public abstract class AppTest : IAsyncLifetime
    {
        protected string _home;
        protected WebApplication _server;
        protected AppHost _host;
        protected WelcomePage _welcome;
        protected readonly StringWriter _saida = new StringWriter();
        private TextWriter _console;
        private TextWriter _erro;

        public virtual async Task InitializeAsync()
        {
            _home = TestHome.NewHome();
            _server = await TestHome.StartBackOffice();
            _console = Console.Out;
            _erro = Console.Error;
            Console.SetOut(TextWriter.Synchronized(_saida));
            Console.SetError(Console.Out);
            (_host, _welcome) = await AppHost.Start<WelcomePage>();
        }

        public virtual async Task DisposeAsync()
        {
            _host.Dispose();
            Console.SetOut(_console);
            Console.SetError(_erro);
            await _server.DisposeAsync();
        }

        public static T Resolve<T>() => ((PrismApplication)Xamarin.Forms.Application.Current).Container.Resolve<T>();

        /// <summary>
        /// Waits until a dialog has printed the text.
        /// </summary>
        protected Task Dialogo(string texto) => AppHost.Until(() => _saida.ToString().Contains(texto));

        /// <summary>
        /// Welcome → Login, once the Welcome page has stored the companies from the back office.
        /// </summary>
        protected async Task<LoginPageViewModel> AbrirLogin()
        {
            await AppHost.Until(() => Config.LastSyncEmpresa != default);
            var page = await AppHost.Show<LoginPage>(() => ((WelcomePageViewModel)_welcome.BindingContext).AbrirLoginCommand.Execute(null));
            var login = (LoginPageViewModel)page.BindingContext;
            await AppHost.Until(() => login.EmpresaSelecionada?.Id == 1);
            return login;
        }

        protected static Task<MenuPage> Entrar(LoginPageViewModel login, string usuario = "carlos", string senha = "1234", int empresa = 1)
        {
            login.EmpresaSelecionada = login.Empresas.Single(e => e.Id == empresa);
            login.Login = usuario;
            login.Senha = senha;
            return AppHost.Show<MenuPage>(() => login.MakeLoginCommand.Execute());
        }

        /// <summary>
        /// Runs a sync row's command and waits until its date is today and its loading has closed.
        /// </summary>
        protected static async Task Sincronizar(System.Windows.Input.ICommand comando, Func<DateTime> ultima)
        {
            await AppHost.OnLoop(() => comando.Execute(null));
            await AppHost.Until(() => ultima().Date == DateTime.Today && !Acr.UserDialogs.UserDialogs.IsLoadingShowing);
        }
    }
}
