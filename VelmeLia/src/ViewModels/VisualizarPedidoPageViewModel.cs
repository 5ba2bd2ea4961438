/*
 * Exposes the order held by PedidosService as read-only bindable properties and runs four actions
 * on it: emitting and printing the NF-e, generating and printing boletos for a chosen bank,
 * sharing a PDF of the order, and opening an item's detail page. Every property reads the
 * service's order when it is read, so the view sees a change only when a property change is
 * raised, as ImprimirNfe does after emitting. All printing goes through Imprimir, which connects
 * to the Bluetooth printer at the configured address for each document and shows an alert when it
 * cannot.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Prism.Navigation;
using VelmeLia.Core.Exceptions;
using VelmeLia.Core.Helpers;
using VelmeLia.Core.Models;
using VelmeLia.Core.Reports;
using VelmeLia.Core.Services;
using VelmeLia.Database.Collections;
using VelmeLia.Interfaces;
using Xamarin.Forms;
using FileSystem = Xamarin.Essentials.FileSystem;

namespace VelmeLia.ViewModels
{
    /// <summary>
    /// Shows the order held by PedidosService (the router hands it over with NovoPedido before
    /// navigating), emits and prints its NF-e, prints its boletos and shares its PDF.
    /// </summary>
    public class VisualizarPedidoPageViewModel : ViewModelBase
    {
        private IUserDialogs _dialog;
        private PedidosService _pedidosService;
        private BancoService _bancoService;
        private IReportGeneration _reportService;
        private IShareService _shareService;
        private VelmeLia.Services.PrinterService _printerService;

        public ICommand ImprimirNfeCoommand { get; set; }
        public ICommand ImprimirBoletoCommand { get; set; }
        public ICommand ShareCommand { get; set; }
        public ICommand ProdutoItemSelectCommand { get; set; }

        /// <summary>
        /// Nothing is cached: each property read goes to whatever order the service holds at that
        /// moment.
        /// </summary>
        private Pedidos Pedido => _pedidosService.Pedido;

        public double Total => Pedido.Total;
        public int PedidoSistema => Pedido.SystemId;
        public string Cliente => Pedido.Cliente.Nome;
        public string CondicaoPagamento => Pedido.FormaPagamento.Nome;
        /// <summary>
        /// The bMindy choices may be absent; a null choice gives a null text instead of throwing.
        /// </summary>
        public string Estabelecimento => Pedido.Estabelecimento?.Value;
        public string FormaPagamento => Pedido.MeioPagamento?.Value;
        public string Opcao => Pedido.Opcao?.Value;
        public string TipoOrcamento => Pedido.TipoOrcamento?.Value;
        /// <summary>
        /// Same company flag as IsMindy on the summary page; it gates the bMindy fields here.
        /// </summary>
        public bool IsTortaro => AuthService.Empresa.isMindy;
        public DateTime DataEntrega => Pedido.DataEntrega;
        public DateTime DataFaturamento => Pedido.DataFaturado;
        public double DescAcresc => Pedido.ValorDesconto;
        public bool IsDescontoGeral => AuthService.Empresa.IsAcreDescGeral;
        public string Observacao => Pedido.Observacao;
        public List<Itens> Itens => Pedido.Itens;

        /// <summary>
        /// The NF-e is emitted once; after that the button prints it and the boletos can be made.
        /// </summary>
        public string IsNfeGeradaMensagem => Pedido.NotaFiscal == null ? "Não" : "Sim";
        /// <summary>
        /// The button text and IsGeraBoleto depend on the same null check as IsNfeGeradaMensagem,
        /// so all three are raised together once the NF-e exists.
        /// </summary>
        public string TextNfeButton => Pedido.NotaFiscal == null ? "Emitir NF-e" : "Imprimir NF-e";
        public bool IsGeraNfe => AuthService.Empresa.PermiteGerarNfe;
        public bool IsGeraBoleto => Pedido.NotaFiscal != null;

        public VisualizarPedidoPageViewModel(INavigationService navigationService,
            IUserDialogs dialog,
            PedidosService pedidosService,
            BancoService bancoService,
            IReportGeneration reportService,
            IShareService shareService,
            VelmeLia.Services.PrinterService printerService) : base(navigationService)
        {
            ImprimirNfeCoommand = new Command(ImprimirNfe);
            ImprimirBoletoCommand = new Command(ImprimirBoleto);
            ShareCommand = new Command(Share);
            ProdutoItemSelectCommand = new Command<Itens>(ProdutoItemSelect);

            _dialog = dialog;
            _pedidosService = pedidosService;
            _bancoService = bancoService;
            _reportService = reportService;
            _shareService = shareService;
            _printerService = printerService;
            Title = "Pedido";
        }

        /// <summary>
        /// Emits the NF-e on the server from the stored order, when it has none yet, and prints its
        /// DANFE; a refusal shows the server's text.
        /// </summary>
        private async void ImprimirNfe()
        {
            try
            {
                _dialog.ShowLoading("Emitindo nota fiscal...");
                // An order that already has an NF-e skips emission and only reprints its DANFE.
                if (Pedido.NotaFiscal == null)
                {
                    // The emitted note is stored on the order through the service first. Only then
                    // are the dependent properties raised, so the bindings read the new state.
                    _pedidosService.AdicionarNotaFiscal(await _pedidosService.EmitirNfe(Pedido));
                    RaisePropertyChanged(nameof(IsNfeGeradaMensagem));
                    RaisePropertyChanged(nameof(TextNfeButton));
                    RaisePropertyChanged(nameof(IsGeraBoleto));
                }
                // The DANFE is built from the order's note as thermal-printer bytes, given the
                // app's cache directory.
                await Imprimir(new DanfeReport(Pedido.NotaFiscal, FileSystem.CacheDirectory).GenerateThermalReport());
                _dialog.HideLoading();
            }
            catch (Exception e)
            {
                _dialog.HideLoading();
                // A BaseException carries a DisplayMessage for the user; any other exception shows
                // its own Message. In both paths the loading dialog is hidden before the alert.
                await _dialog.AlertAsync((e as BaseException)?.DisplayMessage ?? e.Message, "Nota fiscal", "Fechar");
            }
        }

        /// <summary>
        /// Generates the boletos of the order's NF-e for the bank chosen and prints each one as an
        /// image of its PDF.
        /// </summary>
        private async void ImprimirBoleto()
        {
            var bancos = _bancoService.List().ToList();
            // The sheet lists the bank names. Cancel, or a name no bank has, finds no match and
            // returns with nothing generated. When two banks share a name, the first one is used.
            var nome = await _dialog.ActionSheetAsync("Banco", "Cancelar", null, null, bancos.Select(b => b.Nome).ToArray());
            var banco = bancos.FirstOrDefault(b => b.Nome == nome);
            if (banco == null)
            {
                return;
            }

            try
            {
                _dialog.ShowLoading("Gerando boletos...");
                // GerarBoleto receives only the bank id, so the bank itself is set on the order
                // here. The boletos it returns are stored on the order as well.
                Pedido.Banco = banco;
                Pedido.Boleto = await _pedidosService.GerarBoleto(banco.Id);
                foreach (var boleto in Pedido.Boleto)
                {
                    // Each boleto goes from a PDF in the cache, to an image, to thermal bytes.
                    // Both the image and the PDF file are deleted after that boleto is printed.
                    var pdf = _reportService.Boleto(Pedido, FileSystem.CacheDirectory, boleto);
                    var imagem = PDFHelper.ConvertToImage(new MemoryStream(File.ReadAllBytes(pdf)));
                    await Imprimir(new BoletoReport(imagem).GenerateThermalReport());
                    File.Delete(imagem);
                    File.Delete(pdf);
                }
                _dialog.HideLoading();
            }
            catch (Exception e)
            {
                _dialog.HideLoading();
                await _dialog.AlertAsync((e as BaseException)?.DisplayMessage ?? e.Message, "Boleto", "Fechar");
            }
        }

        private async Task Imprimir(byte[] relatorio)
        {
            // A connection is attempted for every document, so the boleto loop connects once per
            // boleto. A failed connection shows an alert instead of throwing, so the caller moves
            // on to the next document.
            if (await _printerService.ConnectToDevice(Config.BtPrinterAddress))
            {
                _printerService.SendData(relatorio);
            }
            else
            {
                await _dialog.AlertAsync("Não foi possivel conectar na impressora, por favor verifique a conexão bluetooth", "", "Fechar");
            }
        }

        private void Share()
        {
            // The order's PDF is written under the cache directory and shared with the order's Id
            // and the client's name.
            var pdf = _reportService.Create(Pedido, FileSystem.CacheDirectory);
            _shareService.SharePDF(pdf, $"Pedido {Pedido.Id}", Pedido.Cliente.Nome);
        }

        private async void ProdutoItemSelect(Itens item)
        {
            var navParams = new NavigationParameters();
            navParams.Add("item", item);
            // The tapped item is passed under the key "item" to the item detail page.
            await NavigationService.NavigateAsync("InfoProdutoItemPage", navParams);
        }
    }
}
