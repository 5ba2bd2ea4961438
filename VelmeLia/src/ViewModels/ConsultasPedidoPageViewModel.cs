/*
 * Backs an order query page that loads orders by a filter and prints a summary on a Bluetooth
 * thermal printer. A filter arriving as the "filtro" navigation parameter flows through
 * AplicarFiltro into UpdateFilter, which fetches grouped orders, sorts them newest first and, on
 * the main thread, calls AtualizarGrupoVendedor to build the totals row and the print summary.
 * Printing needs that summary, so Imprimir only works after a filter has been applied. To print,
 * the summary is rendered as a PDF, its first page is exported as a JPEG, and the image is
 * converted to thermal printer bytes and sent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Navigation;
using VelmeLia.Core.Models;
using VelmeLia.Core.Reports;
using VelmeLia.Core.Services;
using VelmeLia.Database;
using VelmeLia.Database.Collections;
using VelmeLia.Interfaces;
using VelmeLia.Models;
using Syncfusion.SfPdfViewer.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using FileSystem = Xamarin.Essentials.FileSystem;
using Pedidos = VelmeLia.Database.Collections.Pedidos;

namespace VelmeLia.ViewModels
{
    public class ConsultasPedidoPageViewModel : ViewModelBase
    {
        private IUserDialogs _dialog;
        private PedidosService _pedidosService;
        private IRouterService _routerService;
        private IList<PedidosPorCliente> _pedido;
        private string _messagem;
        private bool _exibeMensagem;
        private IReportGeneration _reportService;
        private VelmeLia.Services.PrinterService _printerService;
        private PedidosPorCliente _grupoVendedor;
        private FiltroConsulta _filtro;
        private PedidosPorCliente _pedidoSelecionado;
        /// <summary>
        /// Print summary built by AtualizarGrupoVendedor; it stays null until the first filter
        /// result arrives, and Imprimir checks for that.
        /// </summary>
        private OrderResumeData _orderResumeData;

        public ICommand AbrirFiltrosCommand { get; set; }
        public ICommand ImprimirCommand { get; set; }
        public ICommand ShowObservacaoCommand { get; }
        public ICommand SelecionaItemCommand { get; set; }
        /// <summary>
        /// Has no value unless something outside this class sets it; when set, it runs with the
        /// applied filter after each reload.
        /// </summary>
        public ICommand ChipsUpdate { get; set; }

        public IList<PedidosPorCliente> Pedido
        {
            get => _pedido;
            set => SetProperty(ref _pedido, value);
        }

        public IList<PickerCidade> ListCidades { get; set; }

        public string Messagem
        {
            get => _messagem;
            set => SetProperty(ref _messagem, value);
        }

        public bool ExibeMensagem
        {
            get => _exibeMensagem;
            set => SetProperty(ref _exibeMensagem, value);
        }

        public PedidosPorCliente GrupoVendedor
        {
            get => _grupoVendedor;
            set => SetProperty(ref _grupoVendedor, value);
        }

        public FiltroConsulta Filtro
        {
            get => _filtro;
            set => SetProperty(ref _filtro, value);
        }

        public PedidosPorCliente PedidoSelecionado
        {
            get => _pedidoSelecionado;
            set => SetProperty(ref _pedidoSelecionado, value);
        }

        public ConsultasPedidoPageViewModel(INavigationService navigationService,
            IUserDialogs dialog,
            PedidosService pedidosService,
            IReportGeneration reportService,
            VelmeLia.Services.PrinterService printerService,
            IRouterService routerService) : base(navigationService)
        {
            AbrirFiltrosCommand = new Command(AbrirFiltros);
            SelecionaItemCommand = new Command(SelecionaItem);
            ImprimirCommand = new Command(Imprimir);
            ShowObservacaoCommand = new Command<string>(ShowObservacao);

            _dialog = dialog;
            _pedidosService = pedidosService;
            _routerService = routerService;
            // This text is shown until the first filter is applied, and AplicarFiltro then
            // replaces it.
            Messagem = "Nenhum filtro ainda foi aplicado";
            ExibeMensagem = true;
            _reportService = reportService;
            _printerService = printerService;
        }

        private async void AbrirFiltros()
        {
            await NavigationService.NavigateAsync("FiltrosConsultaPage");
        }

        /// <summary>
        /// Reads the whole stream into an array, starting from position 0 when the stream can seek,
        /// and puts the position back afterwards. The buffer starts at 4096 bytes. When it fills,
        /// one extra byte is read as a probe, and if one exists the buffer doubles. For a 5000-byte
        /// stream, the first reads fill 4096 bytes, the probe grows the buffer to 8192 holding 4097
        /// bytes, and the last read adds 903. The result is then trimmed to exactly 5000 bytes. An
        /// empty stream gives a zero-length array.
        /// </summary>
        public static byte[] ReadToEnd(Stream stream)
        {
            var originalPosition = 0L;

            if (stream.CanSeek)
            {
                originalPosition = stream.Position;
                stream.Position = 0;
            }

            try
            {
                var readBuffer = new byte[4096];

                var totalBytesRead = 0;
                int bytesRead;

                while ((bytesRead = stream.Read(readBuffer, totalBytesRead, readBuffer.Length - totalBytesRead)) >
                       0)
                {
                    totalBytesRead += bytesRead;

                    // Only a completely full buffer needs the probe; a partly filled one keeps
                    // reading into its free space.
                    if (totalBytesRead != readBuffer.Length)
                        continue;

                    var nextByte = stream.ReadByte();

                    // At exactly the buffer size the probe finds end of stream. The next Read asks
                    // for zero bytes, returns 0 and ends the loop.
                    if (nextByte == -1) continue;

                    var temp = new byte[readBuffer.Length * 2];
                    Buffer.BlockCopy(readBuffer, 0, temp, 0, readBuffer.Length);
                    Buffer.SetByte(temp, totalBytesRead, (byte)nextByte);
                    readBuffer = temp;
                    totalBytesRead++;
                }

                var buffer = readBuffer;

                // When the data fills the buffer exactly, the buffer itself is returned without
                // copying.
                if (readBuffer.Length == totalBytesRead) return buffer;

                buffer = new byte[totalBytesRead];
                Buffer.BlockCopy(readBuffer, 0, buffer, 0, totalBytesRead);

                return buffer;
            }
            finally
            {
                if (stream.CanSeek)
                    stream.Position = originalPosition;
            }
        }

        private async Task PrintBoletoReportInThermalPrinter(byte[] reportData)
        {
            _printerService.SendData(reportData);
        }

        /// <summary>
        /// Connects to the configured printer address before anything is rendered. The loading
        /// overlay is hidden in finally so that a failed print does not leave it on screen.
        /// </summary>
        private async Task PrintOrderReportInThermalPrinter()
        {

            if (await _printerService.ConnectToDevice(Core.Models.Config.BtPrinterAddress))
            {
                _dialog.ShowLoading("Gerando impressão\npor favor aguarde...");
                try
                {
                    await PrintOrder();
                }
                finally
                {
                    _dialog.HideLoading();
                }
            }
            else
            {
                await _dialog.AlertAsync("Não foi possivel conectar na impressora, por favor verifique a conexão bluetooth", "", "Fechar");
            }
        }

        /// <summary>
        /// Runs on a background thread. The quantity is passed into the PDF generator. Only page
        /// index 0 is exported, so only the first page of the PDF reaches the printer. Both the
        /// JPEG and the PDF are deleted from the cache directory afterwards.
        /// </summary>
        private async Task PrintOrder(int quantity = 1)
        {
            await Task.Run(async () =>
            {
                var cacheDir = FileSystem.CacheDirectory;
                var pdf = _reportService.OrderResume(_orderResumeData, FileSystem.CacheDirectory, quantity);

                var pdfViewerControl = new SfPdfViewer();

                var document = File.OpenRead(pdf);
                pdfViewerControl.LoadDocument(document);
                
                var stream = pdfViewerControl.ExportAsImage(0);

                // The random name lies between 0 and 9999 and only keeps this temporary image
                // apart from other files in the cache.
                var filename = new Random().Next(10000).ToString();
                File.WriteAllBytes(cacheDir + "/" + filename + ".jpg", ReadToEnd(stream));

                var report = new BoletoReport(cacheDir + "/" + filename + ".jpg").GenerateThermalReport();
                await PrintBoletoReportInThermalPrinter(report);

                document.Close();
                stream.Close();
                pdfViewerControl.Unload();
                File.Delete(cacheDir + "/" + filename + ".jpg");
                File.Delete(pdf);
                return;
            });
        }

        /// <summary>
        /// Any exception from connecting or printing ends up in the generic alert below.
        /// </summary>
        private async void Imprimir()
        {
            if (_orderResumeData is null)
            {
                _dialog.Alert("Nenhum filtro foi aplicado");
                return;
            }

            try
            {
                await PrintOrderReportInThermalPrinter();
            }
            catch (Exception)
            {
                _dialog.Alert("Não foi possivel conectar na impressora");
            }
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Only a navigation that carries a FiltroConsulta under "filtro" reloads the list.
            // Returning from other pages leaves the current results as they are.
            if (parameters.TryGetValue("filtro", out FiltroConsulta filtro))
            {
                AplicarFiltro(filtro);
            }
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        private void ShowObservacao(string observacao)
        {
            _dialog.Alert(observacao);
        }

        /// <summary>
        /// Builds the totals row and the print summary from Pedido in two passes. The first pass
        /// groups by IdCliente. For example, one customer with orders having products [1,2] and
        /// [2,3] gives ProductsIds [1,2,2,3] and QtdProdutos 3, counted as distinct ids.
        /// QtdClientes here equals QtdPedidos, because every row in a group shares its key.
        /// </summary>
        private void AtualizarGrupoVendedor()
        {
            var porCliente = Pedido
                .GroupBy(p => p.IdCliente)
                .Select(p =>
                {
                    return new PedidosPorCliente
                    {
                        ValorTotal = p.Sum(a => a.ValorTotal),
                        CreditoDebito = p.Sum(a => a.CreditoDebito),
                        QtdClientes = p.Count(a => a.IdCliente == p.Key),
                        QtdPedidos = p.Count(),
                        ProductsIds = p.Aggregate(new List<int>(), (ac, a) => { ac.AddRange(a.ProductsIds); return ac; }),
                        QtdProdutos = p.Aggregate(new List<int>(), (ac, a) => { ac.AddRange(a.ProductsIds); return ac; })
                            .Distinct()
                            .Count(),
                        
                    };
                }).ToList();
            
            // Every item in porCliente is created as PedidosPorCliente, so grouping by type yields
            // one group holding all customers. This folds the per-customer rows into a single
            // grand total, and QtdClientes becomes the number of distinct IdCliente values.
            var grupo = porCliente
                .GroupBy(p => p.GetType())
                .Select(p =>
                {
                    return new PedidosPorCliente
                    {
                        ValorTotal = p.Sum(a => a.ValorTotal),
                        CreditoDebito = p.Sum(a => a.CreditoDebito),
                        QtdClientes = p.Count(),
                        QtdPedidos = p.Sum(a => a.QtdPedidos),
                        ProductsIds = p.Aggregate(new List<int>(), (ac, a) => { ac.AddRange(a.ProductsIds); return ac; }),
                        QtdProdutos = p.Aggregate(new List<int>(), (ac,
                                a) =>
                            {
                                ac.AddRange(a.ProductsIds);
                                return ac;
                            })
                            .Distinct()
                            .Count()
                    };
                }).ToList();
            // The printed customer breakdown groups by NomeCliente rather than IdCliente, so two
            // customers with the same name appear as one line with their totals summed.
            var customer = Pedido.GroupBy(p => p.NomeCliente).Select(p =>
            {
                return new OrderResumeCustomer()
                {
                    Name = p.Key,
                    Value = p.Sum(a => a.ValorTotal)
                };
            }).ToList();

            var paymentMethods = Pedido.GroupBy(p => p.FormaPagamento).Select(p =>
            {
                return new OrderResumePaymentMethod()
                {
                    Name = p.Key,
                    Value = p.Sum(a => a.ValorTotal)
                };
            }).ToList();

            // An empty Pedido gives an empty grupo, which leaves GrupoVendedor null.
            GrupoVendedor = grupo?.Count > 0 ? grupo[0] : null;
            
            _orderResumeData = new OrderResumeData()
            {
                Customer = customer,
                PaymentMethods = paymentMethods
            };
            
        }

        /// <summary>
        /// Loads the full order by the selected row's IdPedido before opening it. The navigation is
        /// sent to the main thread because it runs after an await.
        /// </summary>
        private async void SelecionaItem()
        {
            var product = await _pedidosService.Get(PedidoSelecionado.IdPedido);
            Device.BeginInvokeOnMainThread(() =>
            {
                _routerService.VisualizarPedido(product);
            });
        }

        /// <summary>
        /// The message is set to the "not found" text in advance, because ExibeMensagem decides
        /// whether it is visible once the list is known.
        /// </summary>
        private async void AplicarFiltro(FiltroConsulta filtro)
        {
            Messagem = "Nenhum pedido encontrado";
            await UpdateFilter(filtro);
            if (Pedido.Count > 0)
            {
                ExibeMensagem = false;
            }
            else
            {
                ExibeMensagem = true;
            }

            Filtro = filtro;
        }

        /// <summary>
        /// The loading overlay is hidden inside the main-thread callback, after the list and the
        /// totals are updated. The list is assigned as a new sorted List, so bindings see a new
        /// Pedido value rather than an in-place change.
        /// </summary>
        public async Task UpdateFilter(FiltroConsulta filtro)
        {
            _dialog.ShowLoading("Carregando pedidos...");
            
            var pedidos = await _pedidosService.PedidosAgrupados(filtro);

            MainThread.BeginInvokeOnMainThread(() =>
            {
                Pedido = pedidos
                    .OrderByDescending(p => p.Data)
                    .ToList();
                // This must run after Pedido is assigned, because it reads Pedido to build
                // GrupoVendedor and _orderResumeData.
                AtualizarGrupoVendedor();

                _dialog.HideLoading();
                ChipsUpdate?.Execute(filtro);
            });
        }
    }
}
