/*
 * Runs the app end to end for consulting orders. Entrar sets a printer address in Settings, logs
 * in and syncs five data sets, and Consultar opens the consult and applies filters set from its
 * filter page. Printer output is read as bytes from printer.bin in the test home, and PDFs are
 * read through Relatorios, which is registered in the container to copy each report file the app
 * makes. NF-e and boleto data are checked against the back office, asked directly over HttpClient.
 * Vender builds orders through the app's own PedidosService so they reach the consult.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using LiteDB;
using Microsoft.AspNetCore.Builder;
using Rg.Plugins.Popup.Services;
using VelmeLia.Core.Models;
using VelmeLia.Core.Services;
using VelmeLia.Database.Collections;
using VelmeLia.Dialogs;
using VelmeLia.Models;
using VelmeLia.Renders;
using VelmeLia.ViewModels;
using VelmeLia.Views;
using Xamarin.Forms;
using Xunit;

namespace VelmeLia.Tests
{
    /// <summary>
    /// Consulting the seller's orders, printing their summary, viewing one, its NF-e and boleto on
    /// the thermal printer and sharing its PDF, through the app against the back-office stand-in.
    /// </summary>
    public class ConsultTests : AppTest
    {
        /// <summary>
        /// The file that printer output is read from; tests with no printer check that it is never
        /// created.
        /// </summary>
        private string Impressora => Path.Combine(_home, "printer.bin");

        /// <summary>
        /// Waits until the printer has received the given number of reports (each one ends by
        /// feeding three lines) and the app has closed its loading indicator; returns the bytes.
        /// </summary>
        private async Task<byte[]> Impresso(int relatorios = 1)
        {
            // Keeps the bytes of the last read for the caller; a missing file reads as empty.
            byte[] bytes = null;
            await AppHost.Until(() =>
            {
                bytes = File.Exists(Impressora) ? File.ReadAllBytes(Impressora) : new byte[0];
                // Counts the end-of-report sequence; the range stops two bytes short so bytes[i +
                // 2] stays in bounds, and Math.Max gives an empty range for a file under three
                // bytes. For a 10-byte file, indexes 0 to 7 are checked.
                var fins = Enumerable.Range(0, Math.Max(0, bytes.Length - 2)).Count(i => bytes[i] == 0x1B && bytes[i + 1] == 0x64 && bytes[i + 2] == 3);
                return fins >= relatorios && !Acr.UserDialogs.UserDialogs.IsLoadingShowing;
            });
            return bytes;
        }

        /// <summary>
        /// Asks the back office for the order's NF-e, as the app does (it answers an order's NF-e
        /// again once emitted).
        /// </summary>
        private static async Task<System.Text.Json.Nodes.JsonNode> NotaDoServidor(Pedidos pedido)
        {
            // One HttpClient per call, disposed once the reply has been read.
            using (var http = new System.Net.Http.HttpClient())
            {
                // The doubled braces are literal braces of the JSON body: branch 1, the order's
                // local Id and seller 1.
                var corpo = new System.Net.Http.StringContent($"{{\"iFilial\": 1, \"iOrcamento\": {pedido.Id}, \"iVendedor\": 1}}", System.Text.Encoding.UTF8, "application/json");
                var resposta = await http.PostAsync(Config.WebServiceUrl + "VendasMobile.wso/GerarNota/JSON/", corpo);
                // The reply is parsed as JSON; the tests read iSituacao, sNumero, sChave and
                // nTotalNf from it.
                return System.Text.Json.Nodes.JsonNode.Parse(await resposta.Content.ReadAsStringAsync());
            }
        }

        /// <summary>
        /// Sets the printer in Settings, logs in as carlos (company 1) and syncs clients, products,
        /// terms, banks and the seller's orders from the Sync page; ends on the menu.
        /// </summary>
        private async Task<MenuPageViewModel> Entrar(string impressora = "00:11:22:33:44:55")
        {
            // The Welcome page has stored the companies once it fetches their logos.
            await AppHost.Until(() => File.Exists(Path.Combine(Xamarin.Essentials.FileSystem.CacheDirectory, "logo-filial2.png")));
            var welcome = (WelcomePageViewModel)_welcome.BindingContext;
            // The printer address is set on the Settings view model before login, and popping back
            // waits for the Welcome page again; an empty address is passed by the no-printer test.
            var ajustes = await AppHost.Show<SettingsPage>(() => welcome.AbrirConfiguracoesCommand.Execute(null));
            ((SettingsPageViewModel)ajustes.BindingContext).BtPrinterAddress = impressora;
            await AppHost.Show<WelcomePage>(() => ajustes.Navigation.PopAsync());
            var menu = await Entrar(await AbrirLogin());
            var menuVm = (MenuPageViewModel)menu.BindingContext;

            // Each Sincronizar waits for its date to be today and the loading to close, so each
            // sync starts only after the one before has finished; orders come last.
            var pagina = await AppHost.Show<SincronizacaoPage>(() => menuVm.SincronizacoesCommand.Execute(null));
            var sync = (SincronizacaoPageViewModel)pagina.BindingContext;
            await Sincronizar(sync.SyncClientesCommand, () => sync.LastSyncClientes);
            await Sincronizar(sync.SyncProdutosCommand, () => sync.LastSyncProdutos);
            await Sincronizar(sync.SyncFormasPagamentoCommand, () => sync.LastSyncFormaPagamento);
            await Sincronizar(sync.SyncBancosCommand, () => sync.LastSyncBancos);
            await Sincronizar(sync.SyncPedidoCommand, () => sync.LastSyncPedidos);
            await AppHost.Show<MenuPage>(() => pagina.Navigation.PopAsync());
            return menuVm;
        }


        /// <summary>
        /// Opens the consult from the menu and applies the filter set by the given step.
        /// </summary>
        private async Task<(ConsultasPedidoPage Page, ConsultasPedidoPageViewModel Vm)> Consultar(MenuPageViewModel menu, Func<FiltrosConsultaPageViewModel, Task> filtrar)
        {
            // ListCliente being set marks the filter page as loaded before its values are changed.
            var pagina = await AppHost.Show<ConsultasPedidoPage>(() => menu.ConsultaCommand.Execute(null));
            var consulta = (ConsultasPedidoPageViewModel)pagina.BindingContext;
            var filtros = (FiltrosConsultaPageViewModel)(await AppHost.Show<FiltrosConsultaPage>(() => consulta.AbrirFiltrosCommand.Execute(null))).BindingContext;
            await AppHost.Until(() => filtros.ListCliente != null);
            // The date filter is switched on before the step runs, so Hoje keeps the dates the
            // page starts with.
            filtros.IsUseFiltroData = true;
            await filtrar(filtros);
            // Applying returns to the consult page; GrupoVendedor being set marks the results as
            // loaded.
            await AppHost.Show<ConsultasPedidoPage>(() => filtros.AplicarCommand.Execute(null));
            await AppHost.Until(() => consulta.GrupoVendedor != null);
            return (pagina, consulta);
        }

        /// <summary>
        /// March 2025 (the seller's synced order), São Paulo and the client picked in the search
        /// popups, synced orders, sales only.
        /// </summary>
        private static async Task Marco2025(FiltrosConsultaPageViewModel filtros)
        {
            // Covers the month of the synced order; city and client are chosen in search popups,
            // and NomeCliente changing shows that the client choice took effect.
            filtros.FiltroDataIni = new DateTime(2025, 3, 1);
            filtros.FiltroDataFim = new DateTime(2025, 3, 31);
            await Escolher<string>(filtros.AbrirPesquisaCidadesCommand, c => c == "SAO PAULO");
            await Escolher<Clientes>(filtros.AbrirPesquisaClientesCommand, c => c.Id == 1);
            await AppHost.Until(() => filtros.NomeCliente == "MERCADO BOM PRECO LTDA");
            filtros.SomenteAtualizados = true;
            filtros.SomenteBonificados = "Somente Vendas";
        }

        /// <summary>
        /// Today's orders (the filter's dates start on today).
        /// </summary>
        private static Task Hoje(FiltrosConsultaPageViewModel filtros) => Task.CompletedTask;

        /// <summary>
        /// Taps the order in the consult's list and waits for it on the order page.
        /// </summary>
        private static async Task<(VisualizarPedidoPage Page, VisualizarPedidoPageViewModel Vm)> Visualizar(ConsultasPedidoPageViewModel consulta, int idPedido)
        {
            // Single throws if the order is missing from the list or appears twice; the selection
            // is set before the command reads it.
            consulta.PedidoSelecionado = consulta.Pedido.Single(p => p.IdPedido == idPedido);
            var pagina = await AppHost.Show<VisualizarPedidoPage>(() => consulta.SelecionaItemCommand.Execute(null));
            return (pagina, (VisualizarPedidoPageViewModel)pagina.BindingContext);
        }

        /// <summary>
        /// An order of the client on the 30/60/90 term, taken through the app's order service
        /// (items priced by its ItemService) and sent to the back office.
        /// </summary>
        private static async Task<Pedidos> Vender(int cliente, params Itens[] itens)
        {
            // Payment term 2 is the term named above; each item's bare product is replaced by the
            // stored one so ItemService prices it.
            var db = Resolve<LiteDatabase>();
            var pedidos = Resolve<PedidosService>();
            pedidos.NovoPedido();
            pedidos.AdicionarCliente(db.GetCollection<Clientes>().FindById(cliente));
            pedidos.AdicionarPagamento(db.GetCollection<FormaPagamento>().FindById(2));
            foreach (var item in itens)
            {
                item.Produto = db.GetCollection<Produtos>().FindById(item.Produto.Id);
                pedidos.AdicionarItem(new ItemService(item).ToItem());
            }
            // The order is captured before saving and sent right after, so the consult finds it as
            // synced.
            var pedido = pedidos.Pedido;
            await pedidos.SalvarPedido();
            await pedidos.EnviarPedidos(pedido);
            return pedido;
        }

        /// <summary>
        /// Only the product Id is set; Vender fills in the stored product and the price.
        /// </summary>
        private static Itens Item(int produto, double quantidade) => new Itens { Produto = new Produtos { Id = produto }, Quantidade = quantidade };

        /// <summary>
        /// Opens a search popup and taps the row of the item chosen.
        /// </summary>
        private static async Task Escolher<T>(System.Windows.Input.ICommand abrir, Func<T, bool> escolha)
        {
            // Waits until exactly one popup is open before reaching into it.
            await AppHost.OnLoop(() => abrir.Execute(null));
            await AppHost.Until(() => PopupNavigation.Instance.PopupStack.Count == 1);
            await AppHost.OnLoop(() =>
            {
                // The casts follow the popup's layout: a Frame holding a StackLayout whose first
                // child is the ListView with a List of Pesquisar<T> rows.
                var popup = (PesquisarDialog<T>)PopupNavigation.Instance.PopupStack[0];
                var lista = (ListView)((StackLayout)((Frame)popup.Content).Content).Children[0];
                var linha = ((System.Collections.Generic.List<Pesquisar<T>>)lista.ItemsSource).FindIndex(p => escolha(p.Item));
                // A second tap, or the Back key, before the popup has closed is ignored.
                lista.NotifyRowTapped(linha, null);
                lista.NotifyRowTapped(linha, null);
                popup.SendBackButtonPressed();
            });
            // The choice is done once the popup stack is empty again.
            await AppHost.Until(() => PopupNavigation.Instance.PopupStack.Count == 0);
        }

        /// <summary>
        /// The text of a PDF's pages as its content streams hold it (the reports write Latin-1
        /// text in the standard fonts), and its page count.
        /// </summary>
        private static (int Paginas, string Texto) LerPdf(string arquivo)
        {
            // Pages are numbered from 1; GetPageContent gives the raw content stream, so text
            // shows up in the parentheses of PDF string operands, and the asserts look for
            // "(...)".
            var leitor = new iTextSharp.text.pdf.PdfReader(arquivo);
            var texto = string.Concat(Enumerable.Range(1, leitor.NumberOfPages).Select(p => System.Text.Encoding.Latin1.GetString(leitor.GetPageContent(p))));
            return (leitor.NumberOfPages, texto);
        }

        /// <summary>
        /// Hands each report on to the app's own and keeps a copy of the file it makes, which the
        /// app deletes once it is printed.
        /// </summary>
        private sealed class Relatorios : VelmeLia.Interfaces.IReportGeneration
        {
            /// <summary>
            /// Resolved as the field initializer runs, before Guardar registers this instance, so
            /// it holds the app's own generator and not this wrapper.
            /// </summary>
            private readonly VelmeLia.Interfaces.IReportGeneration _app = Resolve<VelmeLia.Interfaces.IReportGeneration>();
            public readonly System.Collections.Generic.List<string> Copias = new System.Collections.Generic.List<string>();

            public static Relatorios Guardar()
            {
                var relatorios = new Relatorios();
                ((Prism.Ioc.IContainerRegistry)((Prism.DryIoc.PrismApplication)Xamarin.Forms.Application.Current).Container).RegisterInstance<VelmeLia.Interfaces.IReportGeneration>(relatorios);
                return relatorios;
            }

            /// <summary>
            /// Copies under a unique name in the temp folder and returns the original path, so the
            /// app goes on to print and delete its own file.
            /// </summary>
            private string Copia(string arquivo)
            {
                var copia = Path.Combine(Path.GetTempPath(), "velmelia-tests", Guid.NewGuid().ToString("N") + ".pdf");
                File.Copy(arquivo, copia);
                Copias.Add(copia);
                return arquivo;
            }

            /// <summary>
            /// Create is passed through without a copy, so Copias holds only Boleto, Order and
            /// OrderResume files, in the order they were made.
            /// </summary>
            public string Create(Pedidos order, string externalCardPath = null, Boleto boleto = null, int quantity = 1, OrderResumeData orderResumeData = null)
                => _app.Create(order, externalCardPath, boleto, quantity, orderResumeData);

            public string Boleto(Pedidos order, string externalCardPath = null, Boleto boleto = null) => Copia(_app.Boleto(order, externalCardPath, boleto));

            public string Order(Pedidos order, string externalCardPath = null, int quantity = 1) => Copia(_app.Order(order, externalCardPath, quantity));

            public string OrderResume(OrderResumeData orderResumeData, string externalCardPath = null, int quantity = 1) => Copia(_app.OrderResume(orderResumeData, externalCardPath, quantity));
        }

        [Fact]
        public async Task Consult_lists_the_filtered_orders_with_the_seller_totals_and_the_filter_chips()
        {
            // Back on the client search closes it, once, and keeps the client chosen.
            var falhas = new System.Collections.Concurrent.ConcurrentQueue<Exception>();
            // Collects the unobserved task exceptions raised while the handler is attached.
            EventHandler<UnobservedTaskExceptionEventArgs> falhou = (_, e) => falhas.Enqueue(e.Exception);
            var (pagina, consulta) = await Consultar(await Entrar(), async filtros =>
            {
                await Marco2025(filtros);
                // Faulted tasks that earlier steps left behind are finalized before the watch.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                TaskScheduler.UnobservedTaskException += falhou;
                await AppHost.OnLoop(() => filtros.AbrirPesquisaClientesCommand.Execute(null));
                await AppHost.Until(() => PopupNavigation.Instance.PopupStack.Count == 1);
                // The activity's back press stands in for the hardware Back key while the client
                // popup is open.
                await AppHost.OnLoop(() => ActivityHost.CurrentActivity.OnBackPressed());
                GC.Collect();
                GC.WaitForPendingFinalizers();
                TaskScheduler.UnobservedTaskException -= falhou;
            });
            Assert.Empty(falhas);
            Assert.Empty(PopupNavigation.Instance.PopupStack);

            // One order matches all filters; its total, order count and product count appear on
            // the seller group.
            var pedido = Assert.Single(consulta.Pedido);
            Assert.Equal("MERCADO BOM PRECO LTDA", pedido.NomeCliente);
            Assert.Equal(338.5, consulta.GrupoVendedor.ValorTotal, 2);
            Assert.Equal(1, consulta.GrupoVendedor.QtdPedidos);
            Assert.Equal(2, consulta.GrupoVendedor.QtdProdutos);
            Assert.False(consulta.ExibeMensagem);
            // The chips on the consult page repeat the filters in the order they were set.
            var chips = ((StackLayout)pagina.FindByName("chips")).Children.Cast<MaterialChipView>().Select(c => c.Text);
            Assert.Equal(new[] { "01/03/2025", "31/03/2025", "SAO PAULO", "BOM PRECO", "Sincronizados", "Somente Vendas" }, chips);
        }

        [Fact]
        public async Task Print_sends_the_summary_of_the_consulted_orders_to_the_printer_as_an_image()
        {
            var menu = await Entrar();
            // Registered after Entrar and before the print, so the summary PDF is copied.
            var relatorios = Relatorios.Guardar();
            var (_, consulta) = await Consultar(menu, Marco2025);

            await AppHost.OnLoop(() => consulta.ImprimirCommand.Execute(null));
            // The file existing with the loading closed marks the print as done.
            await AppHost.Until(() => File.Exists(Impressora) && !Acr.UserDialogs.UserDialogs.IsLoadingShowing);

            var texto = LerPdf(Assert.Single(relatorios.Copias)).Texto;
            Assert.Contains("Vendedor CARLOS ALBERTO SOUZA", texto);
            Assert.Contains("(MERCADO BOM PRECO LTDA)", texto);
            Assert.Contains("(30/60/90 DIAS)", texto);
            Assert.Contains("(338,50)", texto);
            // The first seven bytes are fixed; bytes 7 and 8 hold the image width in bytes, low
            // byte first, and 570 dots at 8 dots per byte gives at most 570 / 8 + 1 = 72.
            var bytes = File.ReadAllBytes(Impressora);
            // Centred, then the page as a raster image (GS v 0) no wider than 570 dots, then three
            // lines fed.
            Assert.Equal(new byte[] { 0x1B, 0x61, 1, 0x1D, 0x76, 0x30, 0 }, bytes.Take(7));
            Assert.InRange(bytes[7] | bytes[8] << 8, 1, 570 / 8 + 1);
            Assert.Equal(new byte[] { 0x1B, 0x64, 3 }, bytes.TakeLast(3));
        }

        [Fact]
        public async Task Tapping_a_consulted_order_shows_it_with_its_items_and_a_tapped_item_opens_its_detail()
        {
            var (_, consulta) = await Consultar(await Entrar(), Marco2025);

            // The first listed order is the synced one, shown with its items.
            var (pagina, pedido) = await Visualizar(consulta, consulta.Pedido[0].IdPedido);

            Assert.Equal(5001, pedido.PedidoSistema);
            Assert.Equal("MERCADO BOM PRECO LTDA", pedido.Cliente);
            Assert.Equal("30/60/90 DIAS", pedido.CondicaoPagamento);
            Assert.Equal(338.5, pedido.Total, 2);
            Assert.Equal("Entregar pela manha", pedido.Observacao);
            Assert.Equal("Emitir NF-e", pedido.TextNfeButton);
            // The last child of the "Context" layout holds one row per item; the second row's tap
            // command, given the second item, opens that item's detail.
            var linhas = ((StackLayout)((StackLayout)pagina.FindByName("Context")).Children.Last()).Children;
            Assert.Equal(2, linhas.Count);
            var item = await AppHost.Show<InfoProdutoItemPage>(() =>
                ((TapGestureRecognizer)linhas[1].GestureRecognizers[0]).Command.Execute(pedido.Itens[1]));
            Assert.Equal("ARROZ BRANCO TIPO 1 5KG", ((InfoProdutoItemPageViewModel)item.BindingContext).Item.Produto.Descricao);
        }

        [Fact]
        public async Task NFe_of_a_viewed_order_is_emitted_by_the_back_office_and_its_DANFE_printed()
        {
            var menu = await Entrar();
            // A new order for client 2 with two products, found among today's orders; its NF-e is
            // not yet emitted.
            var pedido = await Vender(2, Item(1002, 10), Item(1005, 4));
            var (_, consulta) = await Consultar(menu, Hoje);
            var (_, visualizar) = await Visualizar(consulta, pedido.Id);
            Assert.Equal("Não", visualizar.IsNfeGeradaMensagem);

            // The command emits the NF-e and prints its DANFE, which Impresso waits for as one
            // report.
            await AppHost.OnLoop(() => visualizar.ImprimirNfeCoommand.Execute(null));
            var texto = System.Text.Encoding.Latin1.GetString(await Impresso());

            // The back office is asked again to check the state it holds for the emitted note
            // against what the page now shows.
            var nota = await NotaDoServidor(pedido);
            Assert.Equal(4, (int)nota["iSituacao"]);
            Assert.Equal("Sim", visualizar.IsNfeGeradaMensagem);
            Assert.Equal("Imprimir NF-e", visualizar.TextNfeButton);
            Assert.True(visualizar.IsGeraBoleto);
            // The printed DANFE is Latin-1 text that starts with the centring command.
            Assert.StartsWith("\u001Ba\u0001", texto);
            Assert.Contains("DANFE SIMPLIFICADO\n", texto);
            Assert.Contains($"Numero: {nota["sNumero"]} - Serie: 1\n", texto);
            Assert.Contains((string)nota["sChave"] + "\n", texto);
            Assert.Contains("1002 ACUCAR REFINADO 1KG\n", texto);
            Assert.Contains("1005 FEIJAO CARIOCA 1KG\n", texto);
            Assert.Contains("PADARIA PAO DOURADO LTDA\n", texto);
            // The total is padded to width 7 with two decimals, in the current culture.
            Assert.Contains($"VALOR TOTAL DA NOTA:                     {(double)nota["nTotalNf"],7:F}\n", texto);
        }

        [Fact]
        public async Task Boletos_of_the_order_NFe_for_the_bank_chosen_are_printed()
        {
            var menu = await Entrar();
            var relatorios = Relatorios.Guardar();
            // The NF-e is emitted and printed first, so there is a note to issue the boletos from.
            var pedido = await Vender(2, Item(1002, 10));
            var (_, consulta) = await Consultar(menu, Hoje);
            var (_, visualizar) = await Visualizar(consulta, pedido.Id);
            await AppHost.OnLoop(() => visualizar.ImprimirNfeCoommand.Execute(null));
            await Impresso();

            // The queued name answers the bank choice the boleto command raises.
            DialogQueue.Enqueue("BANCO BRADESCO S.A.");
            await AppHost.OnLoop(() => visualizar.ImprimirBoletoCommand.Execute(null));
            // Four reports: the DANFE and the three boletos.
            var bytes = await Impresso(4);

            // The boletos are asked for directly with the note number, branch 1 and bank 2, to
            // compare their digitable lines with the PDFs.
            var numero = (string)(await NotaDoServidor(pedido))["sNumero"];
            System.Text.Json.Nodes.JsonArray boletos;
            using (var http = new System.Net.Http.HttpClient())
            {
                boletos = (System.Text.Json.Nodes.JsonArray)System.Text.Json.Nodes.JsonNode.Parse(await http.GetStringAsync(
                    Config.WebServiceUrl + $"VendasMobile.wso/fGeraBoletoNfeApp/JSON/?iNroNf={numero}&iFilial=1&iBancoId=2"));
            }
            Assert.Equal(3, boletos.Count);
            Assert.Equal(3, relatorios.Copias.Count);
            // Each boleto PDF is one page rotated by 90 and names the bank, its digitable line and
            // the note number with its installment from 1.
            for (var i = 0; i < 3; i++)
            {
                var texto = LerPdf(relatorios.Copias[i]).Texto;
                Assert.Equal(90, new iTextSharp.text.pdf.PdfReader(relatorios.Copias[i]).GetPageRotation(1));
                Assert.Contains("(BANCO BRADESCO S.A.)", texto);
                Assert.Contains($"({boletos[i]["sLinhaDigitavel"]})", texto);
                Assert.Contains($"({numero}/{i + 1})", texto);
            }
            // After the DANFE, each boleto as a raster image (GS v 0).
            var imagens = Enumerable.Range(0, bytes.Length - 3).Count(i => bytes[i] == 0x1B && bytes[i + 1] == 0x61 && bytes[i + 2] == 1 && bytes[i + 3] == 0x1D && bytes[i + 4] == 0x76);
            Assert.Equal(4, imagens);
        }

        [Fact]
        public async Task Share_hands_on_the_order_PDF_and_discounts_show_as_percent_or_money_by_their_type()
        {
            var menu = await Entrar();
            // The discount keeps the default value type and the surcharge is set to a money value,
            // so the order shows a percent for one and a currency amount for the other.
            var desconto = Item(1001, 2);
            desconto.Desconto = 10;
            var acrescimo = Item(1003, 3);
            acrescimo.TipoAcrescimo = TipoValor.Valor;
            acrescimo.Acrescimo = 2;
            var pedido = await Vender(1, desconto, acrescimo);
            var (_, consulta) = await Consultar(menu, Hoje);
            var (pagina, visualizar) = await Visualizar(consulta, pedido.Id);

            // Sharing prints the send intent with the PDF type and the order number as its
            // subject.
            await AppHost.OnLoop(() => visualizar.ShareCommand.Execute(null));
            await Dialogo("act=android.intent.action.SEND typ=application/pdf");

            Assert.Contains($"android.intent.extra.SUBJECT=Pedido {pedido.Id}", _saida.ToString());
            // Exactly one PDF is written to the external documents reports folder; the order
            // number in it is padded to seven digits.
            var arquivo = Assert.Single(Directory.GetFiles(Path.Combine(_home, "external", "Documents", "velmeLiaReports"), "*.pdf"));
            var (paginas, texto) = LerPdf(arquivo);
            Assert.Equal(1, paginas);
            Assert.Contains($"(Nº pedido: {pedido.Id:D7})", texto);
            Assert.Contains("(1 - MERCADO BOM PRECO LTDA)", texto);
            Assert.Contains("(REFRIGERANTE COLA 2L)", texto);
            Assert.Contains("(10%)", texto);
            Assert.Contains($"({2.0:c})", texto);
            Assert.Contains($"(Total: {pedido.Total:c})", texto);
            // Each item row is a Grid; the discount text is the third label of the first row and
            // the surcharge text the fourth label of the second.
            var linhas = ((StackLayout)((StackLayout)pagina.FindByName("Context")).Children.Last()).Children.Cast<Grid>().ToList();
            Assert.Equal(new[] { "Desconto: 10%", $"Acréscimo: {2.0:C}" }, new[] { ((Label)linhas[0].Children[2]).Text, ((Label)linhas[1].Children[3]).Text });
            // The item detail marks only the surcharge as a money value.
            var item = (InfoProdutoItemPageViewModel)(await AppHost.Show<InfoProdutoItemPage>(() => visualizar.ProdutoItemSelectCommand.Execute(visualizar.Itens[1]))).BindingContext;
            Assert.False(item.IsValorDesconto);
            Assert.True(item.IsValorAcrescimo);
        }

        [Fact]
        public async Task With_no_printer_or_an_unpaired_one_nothing_prints_and_a_refused_NFe_shows_the_server_text()
        {
            // An empty printer address makes printing fail with a message before any byte is
            // written.
            var menu = await Entrar(impressora: "");
            var pedido = await Vender(4, Item(1002, 1));
            var (_, consulta) = await Consultar(menu, Hoje);

            await AppHost.OnLoop(() => consulta.ImprimirCommand.Execute(null));
            await Dialogo("Não foi possivel conectar na impressora");
            // An address set on Config takes effect at once; Split giving three pieces means the
            // message has now been printed twice.
            Config.BtPrinterAddress = "AA:BB:CC:DD:EE:FF";
            await AppHost.OnLoop(() => consulta.ImprimirCommand.Execute(null));
            await AppHost.Until(() => _saida.ToString().Split("Não foi possivel conectar na impressora").Length == 3);
            // Client 4's NF-e is refused, and the server's refusal text is shown.
            var (_, visualizar) = await Visualizar(consulta, pedido.Id);
            await AppHost.OnLoop(() => visualizar.ImprimirNfeCoommand.Execute(null));
            await Dialogo("Rejeição: cliente com restrição financeira (negativado)");

            // After the refusal the note stays not emitted, boletos stay off, and the printer file
            // was never created.
            Assert.Equal("Não", visualizar.IsNfeGeradaMensagem);
            Assert.False(visualizar.IsGeraBoleto);
            Assert.False(File.Exists(Impressora));
        }
    }
}
