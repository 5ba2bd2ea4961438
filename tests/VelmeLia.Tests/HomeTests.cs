/*
 * Drives the app end to end from the Welcome page as xUnit facts that share the base class's
 * helpers. AppHost.Show runs an action and returns the page of the given type it brings up,
 * AppHost.OnLoop runs an action on the app's loop, and AppHost.Until waits for a condition to
 * hold. Each fact starts from the settings page or a login, acts through view-model commands, and
 * asserts on the LiteDB collections, the AuthService session and the view models. Some facts call
 * _server.StopAsync partway through, so every step after that call runs with no server answering.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using LiteDB;
using Microsoft.AspNetCore.Builder;
using Plugin.CurrentActivity;
using Prism.DryIoc;
using Prism.Ioc;
using VelmeLia.Core.Models;
using VelmeLia.Core.Models.Databases;
using VelmeLia.Core.Services;
using VelmeLia.Database.Collections;
using VelmeLia.ViewModels;
using VelmeLia.Views;
using Xunit;

namespace VelmeLia.Tests
{
    /// <summary>
    /// From the Welcome page: settings, log in, the home's tabs, sync and switching company, each
    /// through the app as App and the Android head join it, against the back-office stand-in.
    /// </summary>
    public class HomeTests : AppTest
    {
        /// <summary>
        /// Casts the menu page's binding context; the facts read the user name, totals, goal and
        /// commands from it.
        /// </summary>
        private static MenuPageViewModel Menu(MenuPage menu) => (MenuPageViewModel)menu.BindingContext;

        [Fact]
        public async Task Settings_set_the_server_sync_and_clear_sellers_and_back_up_and_restore_the_database()
        {
            // The Welcome page's settings command opens the settings page, and its view model
            // drives the rest of this fact.
            var page = await AppHost.Show<SettingsPage>(() => ((WelcomePageViewModel)_welcome.BindingContext).AbrirConfiguracoesCommand.Execute(null));
            var settings = (SettingsPageViewModel)page.BindingContext;
            // Kept for the whole fact, so the count after syncing and the count after clearing
            // come from the same collection.
            var vendedores = Resolve<LiteDatabase>().GetCollection<Vendedor>();

            // Points the settings at the test server's address before the sellers are synced.
            settings.WebServiceUrl = Config.WebServiceUrl;
            await AppHost.OnLoop(() => settings.SincronizaVendedoresCommand.Execute(null));
            // Three sellers must be stored before the backup; the restored database is later
            // checked for the same three.
            await AppHost.Until(() => vendedores.Count() == 3);
            // A backup that cannot be written (a folder stands in its place) says so and closes its loading.
            var copia = Path.Combine(new VelmeLia.Droid.FileManager().ExternalFolder(), "siacdb.db");
            // A directory created at the backup file's own path makes writing the file fail, which
            // drives the error branch.
            Directory.CreateDirectory(copia);
            await AppHost.OnLoop(() => settings.BackupCommand.Execute(null));
            await Dialogo("Não foi possível fazer o backup.");
            Assert.False(Acr.UserDialogs.UserDialogs.IsLoadingShowing);
            // With the folder removed, the second backup can write the file.
            Directory.Delete(copia);
            await AppHost.OnLoop(() => settings.BackupCommand.Execute(null));
            await Dialogo("Backup finalizado com sucesso");
            // Clearing after the backup means the restored count below can only come from the
            // backup file.
            await AppHost.OnLoop(() => settings.LimparVendedoresCommand.Execute(null));
            await Dialogo("Processo de limpeza dos vendedores concluido");

            // The live collection is empty while the backup file still exists, so the import has
            // something to bring back.
            Assert.Equal(0, vendedores.Count());
            Assert.True(File.Exists(Path.Combine(new VelmeLia.Droid.FileManager().ExternalFolder(), "siacdb.db")));
            await AppHost.OnLoop(() => settings.ImportarBackupCommand.Execute(null));
            await Dialogo("Backup importado com sucesso");
            // Opens the restored file directly instead of the resolved LiteDatabase and checks
            // that it holds the three sellers again.
            using (var restaurado = new LiteDatabase(Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "IxtaroDb.db")))
                Assert.Equal(3, restaurado.GetCollection<Vendedor>().Count());
        }

        [Fact]
        public async Task Login_opens_the_home_with_the_menu_pending_orders_and_promotions_tabs()
        {
            // Entrar logs in and returns the MenuPage that sits inside the home's tabs.
            var menu = await Entrar(await AbrirLogin());

            // The menu is a child of the MainPage tabs, in this order: menu, pending orders,
            // promotions.
            var main = (MainPage)menu.Parent;
            Assert.Equal(new[] { typeof(MenuPage), typeof(PedidosPage), typeof(PromocaoPage) }, main.Children.Select(c => c.GetType()));
            Assert.Equal("CARLOS ALBERTO SOUZA", Menu(menu).UsuarioNome);
            // The session company is id 1 right after login.
            Assert.Equal(1, AuthService.Empresa.Id);
            // TotalMensal fills in after the page shows, so the fact waits for it rather than
            // asserting it at once.
            await AppHost.Until(() => Menu(menu).TotalMensal != null);
        }

        [Fact]
        public async Task Login_refuses_empty_fields_and_a_wrong_password_and_works_offline_from_stored_sellers()
        {
            var login = await AbrirLogin();

            // Both fields are still empty here, which gives the first refusal.
            await AppHost.OnLoop(() => login.MakeLoginCommand.Execute());
            await Dialogo("Usuário e senha precisa estar preenchido.");
            login.Login = "carlos";
            login.Senha = "errada";
            await AppHost.OnLoop(() => login.MakeLoginCommand.Execute());
            await Dialogo("Usuário ou senha invalidos");

            // With the server stopped, the login below can only succeed from sellers already
            // stored on the device; mariana's id is 2.
            await _server.StopAsync();
            await Entrar(login, "mariana", "abcd");
            Assert.Equal(2, AuthService.Usuario.Id);
        }

        [Fact]
        public async Task Home_logs_out_to_the_Welcome_page_and_Back_asks_before_leaving()
        {
            var menu = await Entrar(await AbrirLogin());
            // The menu's load (totals, alerts, goal) reads the session: it ends first, as at a user's pace.
            await AppHost.Until(() => Menu(menu).Goal > 0);

            // Logging out clears AuthService.Usuario and must write no Prism error to the captured
            // output in _saida.
            _welcome = await AppHost.Show<WelcomePage>(() => Menu(menu).SairCommand.Execute(null));
            Assert.Null(AuthService.Usuario);
            Assert.DoesNotContain("[Prism]", _saida.ToString());

            menu = await Entrar(await AbrirLogin());
            var activity = CrossCurrentActivity.Current.Activity;
            // The "Não" answer is queued before Back, so the confirmation is declined and the
            // activity stays open; the second Back has no answer queued and ends with the activity
            // finishing.
            DialogQueue.Enqueue("Não");
            await AppHost.OnLoop(() => activity.OnBackPressed());
            await Dialogo("Tem certeza que deseja sair?");
            Assert.False(activity.IsFinishing);
            await AppHost.OnLoop(() => activity.OnBackPressed());
            await AppHost.Until(() => activity.IsFinishing);
        }

        [Fact]
        public async Task Promotions_tab_lists_the_company_promotions_and_opens_one()
        {
            var menu = await Entrar(await AbrirLogin());
            // Clients, payment terms and promotions are synced, but products are not. A sync is
            // done once its last-sync date is today.
            var sync = (SincronizacaoPageViewModel)(await AppHost.Show<SincronizacaoPage>(() => Menu(menu).SincronizacoesCommand.Execute(null))).BindingContext;
            await AppHost.OnLoop(() => sync.SyncClientesCommand.Execute(null));
            await AppHost.Until(() => sync.LastSyncClientes.Date == DateTime.Today);
            await AppHost.OnLoop(() => sync.SyncFormasPagamentoCommand.Execute(null));
            await AppHost.Until(() => sync.LastSyncFormaPagamento.Date == DateTime.Today);
            await AppHost.OnLoop(() => sync.SyncPromocoesCommand.Execute(null));
            await AppHost.Until(() => sync.LastSyncPromocoes.Date == DateTime.Today);
            var main = (MainPage)menu.Parent;
            // Pops the sync page off the page holding the tabs (menu.Parent.Parent) to get back to
            // the menu.
            await AppHost.Show<MenuPage>(() => ((Xamarin.Forms.Page)menu.Parent.Parent).Navigation.PopAsync());

            // Children[2] is the promotions tab.
            var aba = await AppHost.Show<PromocaoPage>(() => main.CurrentPage = main.Children[2]);
            var promocoes = (PromocaoPageViewModel)aba.BindingContext;
            Assert.Equal(new[] { "SEMANA DO CAFE", "LEVE 10 REFRIGERANTES" }, promocoes.Promocoes.Select(p => p.Nome));
            // Opens the second promotion, "LEVE 10 REFRIGERANTES".
            var detalhe = await AppHost.Show<PromocaoDetailsPage>(() => promocoes.OpenDetailsCommand.Execute(promocoes.Promocoes[1]));

            var promocao = (PromocaoDetailsPageViewModel)detalhe.BindingContext;
            // Produtos stays null until the details have loaded.
            await AppHost.Until(() => promocao.Produtos != null);
            Assert.Equal(2, promocao.Clientes.Count);
            Assert.Equal("A VISTA", promocao.FormasPagamento.Single().Nome);
            Assert.Equal(7.22, promocao.Produtos.Single().PrecoPromocao);
            // Its product is not synced yet: it shows with no price, and the loading has closed.
            Assert.Equal(0, promocao.Produtos.Single().Preco);
            Assert.False(Acr.UserDialogs.UserDialogs.IsLoadingShowing);
            Assert.False(promocoes.IsLoading);
        }

        [Fact]
        public async Task Sync_page_syncs_clients_and_shows_the_error_of_a_server_that_fails()
        {
            var menu = await Entrar(await AbrirLogin());
            var page = await AppHost.Show<SincronizacaoPage>(() => Menu(menu).SincronizacoesCommand.Execute(null));
            var sync = (SincronizacaoPageViewModel)page.BindingContext;

            await AppHost.OnLoop(() => sync.SyncClientesCommand.Execute(null));
            await AppHost.Until(() => sync.LastSyncClientes.Date == DateTime.Today);
            // The client sync stores six clients.
            Assert.Equal(6, Resolve<ClientesService>().List().Count());

            // Syncs asked for while the products' runs are skipped, and leave its guard: so is a later one.
            await AppHost.OnLoop(() =>
            {
                // All the commands run inside one loop action, so the products sync is still
                // running when the others are asked for.
                sync.SyncProdutosCommand.Execute(null);
                sync.SyncPromocoesCommand.Execute(null);
                sync.SyncNovosClientesCommand.Execute(null);
                // The new clients' send runs on a worker, which writes through Console.Out's lock.
                System.Threading.SpinWait.SpinUntil(() => { lock (Console.Out) return _saida.ToString().Contains("[loading done] Enviando clientes novos"); }, 30000);
                sync.SyncFormasPagamentoCommand.Execute(null);
            });
            // Waits for the products sync to finish and its loading to close. The promotions and
            // payment syncs were skipped, so their dates are still default.
            await AppHost.Until(() => sync.LastSyncProdutos.Date == DateTime.Today && !Acr.UserDialogs.UserDialogs.IsLoadingShowing);
            Assert.Equal((default, default), (sync.LastSyncPromocoes, sync.LastSyncFormaPagamento));

            // With the server stopped, the payment sync shows the error dialog and leaves its date
            // at default.
            await _server.StopAsync();
            await AppHost.OnLoop(() => sync.SyncFormasPagamentoCommand.Execute(null));
            await Dialogo("Não foi possivel fazer a sincronização");
            Assert.Equal(default, sync.LastSyncFormaPagamento);

            // Branch 2 takes no new clients: picking it hides their row.
            var novos = (VelmeLia.ViewCells.SyncViewCell)((Xamarin.Forms.TableView)((Xamarin.Forms.StackLayout)((Xamarin.Forms.StackLayout)page.Content).Children[0]).Children[0]).Root[0].Last();
            // The last cell of the table's first section is the new clients' row, and it is
            // visible for company 1.
            Assert.True(novos.IsVisible);
            // Setting EmpresaSelecionada to branch 2, read from the database, is enough to hide
            // the row.
            await AppHost.OnLoop(() => sync.EmpresaSelecionada = Resolve<LiteDatabase>().GetCollection<Empresas>().FindById(2));
            Assert.False(novos.IsVisible);
        }

        [Fact]
        public async Task Switching_company_makes_the_picked_one_the_session_company()
        {
            var menu = await Entrar(await AbrirLogin());
            // Carlos's session has more than one branch, and the menu reports this through
            // VariasFiliais.
            Assert.True(Menu(menu).VariasFiliais);

            var page = await AppHost.Show<ConfigurarVendasPage>(() => Menu(menu).ConfigurarCommand.Execute(null));
            var filiais = (ConfigurarVendasPageViewModel)page.BindingContext;
            // Waits until the page has selected the session company, id 1, before changing it.
            await AppHost.Until(() => filiais.EmpresaSelecionada?.Id == 1);
            // Only the selection is set, with no save command, and that already changes
            // AuthService.Empresa.
            await AppHost.OnLoop(() => filiais.EmpresaSelecionada = filiais.Empresas.Single(e => e.Id == 2));

            Assert.Equal(2, AuthService.Empresa.Id);
            await AppHost.Show<MenuPage>(() => page.Navigation.PopAsync());
            // The second child of the menu's stack layout is the branch label; after going back it
            // shows company 2's name.
            var filial = (Xamarin.Forms.Label)((Xamarin.Forms.StackLayout)((Xamarin.Forms.ScrollView)menu.Content).Content).Children[1];
            Assert.Equal("VELMELIA MINDY CAMPINAS LTDA", filial.Text);
        }
    }
}
