/*
 * Backs a settings screen that edits Config values and runs maintenance on the local LiteDB
 * database. Commands sync salespeople from the service, drop single collections and reset the
 * matching Config sync mark, and delete cached product images. Two commands copy the database file
 * to and from an external folder. Every command wraps an async void method that shows a loading
 * indicator and ends with an alert.
 */
namespace VelmeLia.ViewModels
{
    using System;
    using System.Windows.Input;
    using Acr.UserDialogs;
    using LiteDB;
    using Prism.Mvvm;
    using VelmeLia.Core.Exceptions;
    using VelmeLia.Core.Interfaces;
    using VelmeLia.Core.Models;
    using VelmeLia.Core.Services;
    using VelmeLia.Database.Collections;
    using VelmeLia.Utils;
    using Xamarin.Essentials;
    using Xamarin.Forms;

    public class SettingsPageViewModel : BindableBase {
        #region PRIVATE FIELDS
        IUserDialogs _dialogs;
        /// <summary>
        /// Shared database handle: the clear commands drop collections through it, LimparImagens
        /// reads products from it, and Backup checkpoints it before copying its file.
        /// </summary>
        LiteDatabase _liteDatabase;
        VendedoresService _vendedoresService;
        #endregion

        #region PROPERTIES
        public ICommand SincronizaVendedoresCommand { get; set; }
        public ICommand LimparVendedoresCommand { get; set; }
        public ICommand LimparClientesCommand { get; set; }
        public ICommand LimparProdutosCommand { get; set; }
        public ICommand LimparFormasPagamentoCommand { get; set; }
        public ICommand LimparImagensCommand { get; set; }
        public ICommand LimparBancosCommand { get; set; }
        public ICommand BackupCommand { get; set; }
        public ICommand ImportarBackupCommand { get; set; }

        /// <summary>
        /// Reads and writes Config directly without SetProperty, so a change raises no
        /// PropertyChanged from this view model.
        /// </summary>
        public string WebServiceUrl {
            get { return Config.WebServiceUrl; }
            set { Config.WebServiceUrl = value; }
        }

        /// <summary>
        /// The Bluetooth address of the thermal printer that the prints are sent to.
        /// </summary>
        public string BtPrinterAddress {
            get { return Config.BtPrinterAddress; }
            set { Config.BtPrinterAddress = value; }
        }
        #endregion

        #region METODOS
        private async void SincronizaVendedores() {
            // The second ShowLoading call swaps in the success text. The finally block hides the
            // indicator on every path, after any error alert has been awaited.
            _dialogs.ShowLoading("Atualizando Vendedores");
            try {
                await _vendedoresService.UpdateDataLocal();
                _dialogs.ShowLoading("Sincronização dos vendedores concluída com sucesso.");
            } catch (NotInternetConnectionException e) {
                await _dialogs.AlertAsync("Para sincronizar precisar estar conectado na internet", "Erro", "Fechar");
                return;
            } catch (Exception e) {
                await _dialogs.AlertAsync("Não foi possível sincronizar os vendedores.", "Erro", "Fechar");
                return;
            } finally {
                _dialogs.HideLoading();
            }
        }

        private async void LimparVendedores() {
            _dialogs.ShowLoading("Limpando cache dos vendedores...");
            // The whole collection is dropped by name, then LastSyncVendedor goes back to its
            // default value; each Limpar command repeats this pairing for its own collection and
            // Config field.
            _liteDatabase.DropCollection("Vendedor");
            Config.LastSyncVendedor = default;
            _dialogs.HideLoading();

            await _dialogs.AlertAsync("Processo de limpeza dos vendedores concluido", "", "Fechar");
        }

        /// <summary>
        /// Restore copies the external "siacdb.db" over the internal "IxtaroDb.db". The two file
        /// names differ in case.
        /// </summary>
        private async void ImportarBackup() {
            IFileManager fileManager = DependencyService.Get<IFileManager>();
            _dialogs.ShowLoading("Fazendo backup...");
            var pathInternal = FileSystem.AppDataDirectory + "/IxtaroDb.db";
            var outputStorage = fileManager.ExternalFolder() + "/siacdb.db";

            // The internal files are changed only when the external copy exists. The main file and
            // its "-log" companion are deleted first, so no old log remains beside the restored
            // file, and then Copy with overwrite puts the backup in place.
            if (System.IO.File.Exists(outputStorage)) {
                System.IO.File.Delete(pathInternal);
                System.IO.File.Delete(FileSystem.AppDataDirectory + "/IxtaroDb-log.db");
                System.IO.File.Copy(outputStorage, pathInternal, true);
                await _dialogs.AlertAsync("Backup importado com sucesso", "", "Fechar");
            } else {
                await _dialogs.AlertAsync("Nenhum backup encontrado para importação", "", "Fechar");
            }

            // The indicator is hidden only after the result alert is dismissed, on both branches.
            _dialogs.HideLoading();
        }

        private async void Backup() {
            IFileManager fileManager = DependencyService.Get<IFileManager>();
            _dialogs.ShowLoading("Fazendo backup...");

            try {
                var pathInternal = FileSystem.AppDataDirectory + "/IxtaroDb.db";
                var outputStorage = fileManager.ExternalFolder() + "/siacdb.db";

                // Checkpoint moves pending log-file changes into the main data file, so copying
                // that single file captures committed data.
                _liteDatabase.Checkpoint();
                // Overwrites any earlier backup; this external path is the one ImportarBackup
                // reads from.
                System.IO.File.Copy(pathInternal, outputStorage, true);
            } catch (Exception e) {
                await _dialogs.AlertAsync("Não foi possível fazer o backup.", "Erro", "Fechar");
                return;
            } finally {
                _dialogs.HideLoading();
            }

            // Reached only after a successful copy, since the catch returns after its alert.
            await _dialogs.AlertAsync("Backup finalizado com sucesso", "", "Fechar");
        }

        private async void LimparClientes() {
            _dialogs.ShowLoading("Limpando cache dos clientes...");
            _liteDatabase.DropCollection("Clientes");
            Config.LastSyncCliente = default;
            _dialogs.HideLoading();

            await _dialogs.AlertAsync("Processo de limpeza dos clientes concluido", "", "Fechar");
        }

        private async void LimparProdutos() {
            _dialogs.ShowLoading("Limpando cache dos produtos...");
            _liteDatabase.DropCollection("Produtos");
            Config.LastSyncProduto = default;
            _dialogs.HideLoading();

            await _dialogs.AlertAsync("Processo de limpeza dos produtos concluido", "", "Fechar");
        }

        private async void LimparFormasPagamento() {
            _dialogs.ShowLoading("Limpando cache das formas de pagamento...");
            _liteDatabase.DropCollection("FormaPagamento");
            Config.LastSyncFormaPagamento = default;
            _dialogs.HideLoading();

            await _dialogs.AlertAsync("Processo de limpeza das formas de pagamento concluido", "", "Fechar");
        }

        private async void LimparBancos() {
            _dialogs.ShowLoading("Limpando cache dos bancos...");
            _liteDatabase.DropCollection("Bancos");
            Config.LastSyncBancos = default;
            _dialogs.HideLoading();

            await _dialogs.AlertAsync("Processo de limpeza dos bancos concluido", "", "Fechar");
        }

        private async void LimparImagens() {
            _dialogs.ShowLoading("Limpando cache de imagens...");

            // Image names come from product Ids still in the local collection; for example, Id 42
            // gives "42.jpg". If LimparProdutos has already emptied that collection, this loop
            // finds no names and deletes nothing.
            var produtos = _liteDatabase.GetCollection<Produtos>();
            var lista = produtos.FindAll();

            foreach (var item in lista) {
                string nome = item.Id.ToString() + ".jpg";
                if (FileManagerUtil.FileManager.IsFileExist(nome)) {
                    FileManagerUtil.FileManager.DeleteFile(nome);
                }
            }

            // The image sync mark is reset after the loop whether or not any file existed.
            Config.LastSyncImgProduto = default;
            _dialogs.HideLoading();

            await _dialogs.AlertAsync("Processo de limpeza das imagens concluido", "", "Fechar");
        }
        #endregion

        /// <summary>
        /// Each command wraps an async void method, so executing a command returns before that
        /// method's awaited work finishes.
        /// </summary>
        public SettingsPageViewModel(VendedoresService vendedoresService, IUserDialogs dialogs, LiteDatabase liteDatabase) {
            _vendedoresService = vendedoresService;
            _dialogs = dialogs;
            _liteDatabase = liteDatabase;

            SincronizaVendedoresCommand = new Command(SincronizaVendedores);
            LimparVendedoresCommand = new Command(LimparVendedores);
            LimparClientesCommand = new Command(LimparClientes);
            LimparProdutosCommand = new Command(LimparProdutos);
            LimparFormasPagamentoCommand = new Command(LimparFormasPagamento);
            LimparImagensCommand = new Command(LimparImagens);
            LimparBancosCommand = new Command(LimparBancos);
            BackupCommand = new Command(Backup);
            ImportarBackupCommand = new Command(ImportarBackup);
            
        }
    }
}
