/*
 * Drives the synchronization screen. Each bound command refreshes one kind of local data
 * (products, clients, payment forms, banks, promotions, orders, images) or sends newly created
 * clients. It usually shows a loading indicator and a result alert, then raises the matching
 * LastSync property so the screen rereads the timestamp from Config. A single shared _isSync flag
 * lets one sync run at a time, and a command that finds it set skips the sync itself. Generic
 * refreshes go through StartSync for IServiceData sources or through Sync for ICacheable ones via
 * the update service, and both turn exceptions into messages through ErrorService. Choosing a
 * company writes it into AuthService.
 */
using Acr.UserDialogs;
using Prism.Navigation;
using VelmeLia.Core.Exceptions;
using VelmeLia.Core.Interfaces;
using VelmeLia.Core.Models;
using VelmeLia.Core.Services;
using VelmeLia.Core.Services.Interfaces;
using VelmeLia.Database.Collections;
using VelmeLia.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using ICacheable = VelmeLia.Core.Services.Interfaces.ICacheable;
using PedidosService = VelmeLia.Core.Services.PedidosService;

namespace VelmeLia.ViewModels
{
    public class SincronizacaoPageViewModel : ViewModelBase
    {
        private ProdutosService _produtosService;
        private ErrorService _errorService;
        private ClientesService _clientesService;
        private readonly FormasPagamentoService _formasPagamentoService;
        private readonly BancoService _bancosService;
        private readonly PedidosService _pedidosService;
        private readonly IPromocaoService _promocaoService;
        private readonly IUserDialogs _dialogs;
        private readonly IUpdateService _updaterService;

        /// <summary>
        /// Every sync path checks this busy flag, and whichever path sets it to true must set it
        /// back; otherwise every later sync on this page is skipped.
        /// </summary>
        private bool _isSync;
        private IList<Empresas> _empresas;
        private Empresas _empresaSelecionada;

        /// <summary>
        /// These properties cache nothing, so raising PropertyChanged for one after a sync makes
        /// bindings read the value Config holds at that moment.
        /// </summary>
        public DateTime LastSyncVendedor => Config.LastSyncVendedor;
        public DateTime LastSyncClientes => Config.LastSyncCliente;
        public DateTime LastSyncProdutos => Config.LastSyncProduto;
        public DateTime LastSyncFormaPagamento => Config.LastSyncFormaPagamento;
        public DateTime LastSyncImagens => Config.LastSyncImgProduto;
        public DateTime LastSyncPedidos => Config.LastSyncPedidos;
        public DateTime LastSyncCidades => Config.LastSyncCidade;
        public DateTime LastSyncNovosClientes => Config.LastSyncNovosClientes;
        public DateTime LastSyncPromocoes => Config.LastSyncPromocao;
        public DateTime LastSyncBancos => Config.LastSyncBancos;

        public ICommand SyncVendedorCommand { get; set; }

        public ICommand SyncClientesCommand { get; set; }

        public ICommand SyncProdutosCommand { get; set; }

        public ICommand SyncFormasPagamentoCommand { get; set; }

        public ICommand SyncBancosCommand { get; set; }

        public ICommand SyncDownloadImagensCommand { get; set; }
        public ICommand SyncPedidoCommand { get; set; }
        public ICommand SyncCidadesCommand { get; set; }
        public ICommand SyncNovosClientesCommand { get; set; }
        public ICommand SyncPromocoesCommand { get; set; }
        /// <summary>
        /// This reads a flag of the currently selected company, which is why EmpresaSelecionada
        /// raises it again on every non-null change.
        /// </summary>
        public bool PermiteNovosClientes => AuthService.Empresa.ExibeAddNovoCliente;

        public IList<Empresas> Empresas
        {
            get => _empresas;
            set
            {
                SetProperty(ref _empresas, value);
                // Assigning a non-empty list auto-selects its first entry, which through
                // EmpresaSelecionada also replaces AuthService.Empresa; for example, a list of
                // three companies selects the first one. A null or empty list keeps the previous
                // selection.
                if (value != null && value.Count > 0)
                {
                    EmpresaSelecionada = value[0];
                }
            }
        }

        public Empresas EmpresaSelecionada
        {
            get => _empresaSelecionada;
            set
            {
                SetProperty(ref _empresaSelecionada, value);
                // A null selection is stored for the binding but leaves AuthService.Empresa and
                // PermiteNovosClientes as they were.
                if (value != null)
                {
                    AuthService.Empresa = value;
                    RaisePropertyChanged(nameof(PermiteNovosClientes));
                }
            }
        }

        public SincronizacaoPageViewModel(
            ProdutosService produtosService,
            ClientesService clientesService,
            FormasPagamentoService formasPagamentoService,
            IPromocaoService promocaoService,
            PedidosService pedidosService,
            IUserDialogs dialogs,
            IUpdateService updaterService,
            ErrorService errorService,
            BancoService bancosService)
        {
            _produtosService = produtosService;
            _errorService = errorService;
            _clientesService = clientesService;
            _formasPagamentoService = formasPagamentoService;
            _pedidosService = pedidosService;
            _promocaoService = promocaoService;
            _dialogs = dialogs;
            _updaterService = updaterService;
            _bancosService = bancosService;

            SyncProdutosCommand = new Command(SyncProdutos);
            SyncClientesCommand = new Command(SyncClientes);
            SyncFormasPagamentoCommand = new Command(SyncFormasPagamento);
            SyncBancosCommand = new Command(SyncBancos);
            SyncDownloadImagensCommand = new Command(SyncDownloadImagens);
            SyncPedidoCommand = new Command(SyncPedido);
            SyncNovosClientesCommand = new Command(SyncNovosClientes);
            SyncPromocoesCommand = new Command(SyncPromocoes);
        }

        /// <summary>
        /// NewClientsSync queues its work with Task.Run and returns at once, so this command
        /// finishes before the upload does.
        /// </summary>
        private async void SyncNovosClientes()
        {
            NewClientsSync();
        }

        private void NewClientsSync()
        {
            Task.Run(async () =>
            {
                // The indicator is shown before the busy check, so it also appears when another
                // sync holds _isSync; the finally block hides it on every path, including the
                // early return when there is nothing to send.
                _dialogs.ShowLoading("Enviando clientes novos...");
                var sincronizando = false;
                try
                {
                    // If another sync is running, nothing is sent and no message is shown.
                    if (!_isSync)
                    {
                        if (!_clientesService.HaveNewClients)
                        {
                            await _dialogs.AlertAsync(
                                "Não existe nenhum cliente novo para ser enviado",
                                "Aviso",
                                "Fechar");
                            return;
                        }

                        // The flag is taken only after the no-new-clients check, so that early
                        // return never touches it.
                        _isSync = sincronizando = true;
                        await _clientesService.SendNewClients();

                        RaisePropertyChanged(nameof(LastSyncNovosClientes));

                        await _dialogs.AlertAsync(
                            "Clientes novos enviados com sucesso",
                            "Aviso",
                            "Fechar");
                    }
                }
                catch (NotInternetConnectionException e)
                {
                    await _errorService.Error("Para fazer a sincronização é necessário estar conectado na internet", e);
                }
                catch (HttpResponseException e)
                {
                    // HttpResponseException carries the server's error text, which is appended
                    // after a blank line; other exceptions get the generic message only.
                    await _errorService.Error("Não foi possível enviar os novos clientes\n\n" + e.Error.ErrorMessage, e);
                }
                catch (Exception e)
                {
                    await _errorService.Error("Não foi possível enviar os novos clientes", e);
                }
                finally
                {
                    // Runs on every exit path; only a send that took the flag clears it, so a
                    // skipped one leaves the running sync's flag.
                    if (sincronizando)
                    {
                        _isSync = false;
                    }
                    _dialogs.HideLoading();
                }
            });
        }

        private async void SyncPedido()
        {
            // The flag stays set while the result alert is open and is cleared only after it
            // closes.
            if (!_isSync)
            {
                _dialogs.ShowLoading("Atualizando pedidos...");
                _isSync = true;
                // SyncPedidos reports success as a boolean rather than through exceptions, and the
                // indicator is hidden before either alert appears.
                var status = await _pedidosService.SyncPedidos();
                RaisePropertyChanged(nameof(LastSyncPedidos));
                _dialogs.HideLoading();
                if (status)
                {
                    await _dialogs.AlertAsync("Pedidos atualizados", "Aviso", "Fechar");
                }
                else
                {
                    await _dialogs.AlertAsync(
                       "Não foi possível atualizar os pedidos, tente novamente mais tarde.",
                       "Aviso",
                       "Fechar");
                }
                _isSync = false;
            }
        }

        private void SyncClientes()
        {
            // The whole refresh runs on the thread pool, and Sync's own busy check still applies
            // inside it.
            Task.Run(async () =>
            {
                _dialogs.ShowLoading("Carregando clientes...");
                // Any locally stored client flagged IsClienteNovo blocks the download. For
                // example, one such client gives Count() 1, so only the warning alert is shown and
                // Sync is not called.
                var ClienteNovo = _clientesService.List(c => c.IsClienteNovo);

                if (ClienteNovo.Count() == 0)
                {
                    await Sync(_clientesService);
                    // This is raised even when Sync skipped or failed, because Sync catches its
                    // own exceptions; the binding then just rereads an unchanged timestamp.
                    RaisePropertyChanged(nameof(LastSyncClientes));
                }
                else
                {
                    await _dialogs.AlertAsync("Existe clientes novos que não foram sincronizado", "", "Ok");
                }
                _dialogs.HideLoading();
            });
        }

        /// <summary>
        /// StartSync swallows its errors, so the timestamp refresh and the product service Reset
        /// and Get(false) below run whether the sync succeeded, failed or was skipped.
        /// </summary>
        private async void SyncProdutos()
        {
            _dialogs.ShowLoading("Carregando produtos...");
            await StartSync<Produtos>(_produtosService);
            RaisePropertyChanged(nameof(LastSyncProdutos));
            _produtosService.Reset();
            _produtosService.Get(false);
            _dialogs.HideLoading();
        }

        /// <summary>
        /// Same flow as SyncProdutos, for payment forms and without the service reset.
        /// </summary>
        private async void SyncFormasPagamento()
        {
            _dialogs.ShowLoading("Carregando formas de pagamento...");
            await StartSync<FormaPagamento>(_formasPagamentoService);
            RaisePropertyChanged(nameof(LastSyncFormaPagamento));
            _dialogs.HideLoading();
        }

        private async void SyncBancos()
        {
            _dialogs.ShowLoading("Carregando bancos...");
            await StartSync<Bancos>(_bancosService);
            RaisePropertyChanged(nameof(LastSyncBancos));
            _dialogs.HideLoading();
        }

        /// <summary>
        /// Promotions go through Sync and the update service instead of StartSync, with
        /// IPromocaoService passed as an ICacheable.
        /// </summary>
        private async void SyncPromocoes()
        {
            _dialogs.ShowLoading("Carregando promoções...");
            await Sync(_promocaoService);
            RaisePropertyChanged(nameof(LastSyncPromocoes));
            _dialogs.HideLoading();
        }

        /// <summary>
        /// Images use their own try/catch: both success and failure hide the indicator and clear
        /// _isSync, and an already running sync makes this command do nothing.
        /// </summary>
        private async void SyncDownloadImagens()
        {
            try
            {
                if (!_isSync)
                {
                    _isSync = true;
                    _dialogs.ShowLoading("Fazendo download das imagens dos produtos...");
                    await _produtosService.DownloadImages();
                    RaisePropertyChanged(nameof(LastSyncImagens));
                    _dialogs.HideLoading();
                    // Alert is not awaited here, so _isSync is cleared while the message is still
                    // on screen.
                    _dialogs.Alert("Download de imagens completo", "Aviso", "Fechar");
                    _isSync = false;
                }
            }
            catch (Exception e)
            {
                _dialogs.HideLoading();
                await _errorService.Error("Não foi possivel fazer a sincronização", e);
                _isSync = false;
            }
        }

        /// <summary>
        /// Runs an ICacheable refresh through the update service under the shared busy flag, and
        /// returns without any message when another sync holds the flag. Internet errors get a
        /// specific text and all other errors a generic one; neither is rethrown, so callers always
        /// continue normally.
        /// </summary>
        private async Task Sync(ICacheable cacheable)
        {
            var sincronizando = false;
            try
            {
                if (!_isSync)
                {
                    _isSync = sincronizando = true;
                    await _updaterService.Run(cacheable);
                    await _dialogs.AlertAsync(
                        "Sincronização feita com sucesso",
                        "Aviso",
                        "Fechar");
                }
            }
            catch (NotInternetConnectionException e)
            {
                await _errorService.Error("Para fazer a sincronização é necessário estar conectado na internet", e);
            }
            catch (Exception e)
            {
                await _errorService.Error("Não foi possivel fazer a sincronização", e);
            }
            finally
            {
                // Only the sync that took the flag clears it.
                if (sincronizando)
                {
                    _isSync = false;
                }
            }
        }

        /// <summary>
        /// Refreshes one IServiceData source: a null result from UpdateDataLocal counts as failure
        /// and shows an error alert, and any non-null result counts as success. Both the normal
        /// path and the catch clear _isSync, and if the flag was already set nothing runs.
        /// </summary>
        private async Task StartSync<T>(IServiceData<T> serviceData) where T : new()
        {
            try
            {
                if (!_isSync)
                {
                    _isSync = true;

                    if (await serviceData.UpdateDataLocal() != null)
                    {
                        await _dialogs.AlertAsync(
                            "Sincronização feita com sucesso",
                            "Aviso",
                            "Fechar");
                    }
                    else
                    {
                        await _dialogs.AlertAsync(
                            "Não foi possivel fazer a sincronização",
                            "Erro",
                            "Fechar");
                    }

                    _isSync = false;
                }
            }
            catch (Exception e)
            {
                // One catch tells the cases apart by a type test, giving the same two messages
                // that Sync gives through separate catch clauses.
                if (e is NotInternetConnectionException)
                {
                    await _errorService.Error("Para fazer a sincronização é necessário estar conectado na internet", e);
                }
                else
                {
                    await _errorService.Error("Não foi possivel fazer a sincronização", e);
                }

                _isSync = false;
            }
        }
    }
}
