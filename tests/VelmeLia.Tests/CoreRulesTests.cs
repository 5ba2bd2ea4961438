/*
 * Unit tests for the order, client, migration and report services. Many tests first set the static
 * AuthService.Empresa and AuthService.Usuario, which the services read as the current company and
 * seller. Tests that need storage get a fresh database from TestHome.NewDatabase and dispose it on
 * exit. Expected numbers in the assertions are the worked results of pricing, discount and
 * surcharge rules, and the report tests compare the produced bytes or text exactly.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using LiteDB;
using Newtonsoft.Json.Linq;
using SkiaSharp;
using VelmeLia.Core.Exceptions;
using VelmeLia.Core.Models;
using VelmeLia.Core.Models.Databases;
using VelmeLia.Core.Reports;
using VelmeLia.Core.Services;
using VelmeLia.Database.Collections;
using VelmeLia.Database.Models;
using FormaPagamento = VelmeLia.Database.Collections.FormaPagamento;
using Xunit;

namespace VelmeLia.Tests
{
    public class CoreRulesTests
    {
        /// <summary>
        /// Builds a company with every limit and stock flag left at its default, so a test opts
        /// into each rule it checks.
        /// </summary>
        private static Empresas Empresa(int id = 1) => new Empresas { Id = id, Nome = "Filial" };

        private static Itens Item(Produtos produto, double quantidade) => new Itens { Produto = produto, Quantidade = quantidade };

        /// <summary>
        /// Last day of the current month at 18:00, used to check that a late order on the final day
        /// still falls inside the month.
        /// </summary>
        private static DateTime UltimoDiaDoMes => new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.DaysInMonth(DateTime.Today.Year, DateTime.Today.Month), 18, 0, 0);

        /// <summary>
        /// Minimal PDF report whose only content is one paragraph, enough to give Save a known
        /// generated stream.
        /// </summary>
        private class Relatorio : PDFReport
        {
            public Relatorio() : base(200)
            {
            }

            /// <summary>
            /// Adds the paragraph to the column text and also returns it in the element list.
            /// </summary>
            protected override System.Collections.Generic.List<iTextSharp.text.IElement> OnGenerate(iTextSharp.text.pdf.ColumnText document)
            {
                var paragrafo = new iTextSharp.text.Paragraph("Pedido 41");
                document.AddElement(paragrafo);
                return new() { paragrafo };
            }
        }

        /// <summary>
        /// Quantity 3 at unit price 10 gives 30 under the default price type.
        /// </summary>
        [Fact]
        public void ItemService_recalculates_from_price_table_discount_and_surcharge()
        {
            // Resets the test home directory before the services run.
            TestHome.NewHome();
            AuthService.Empresa = Empresa();
            // The fourth argument of TestHome.Produto is the stock balance, as the stock test
            // below shows.
            var item = new ItemService(Item(TestHome.Produto(1, 1, 10, 100), 3));
            Assert.Equal(30, item.Total, 6);

            // Price type 1 raises the unit price to 12, so 3 units total 36.
            item.TipoPreco = 1;
            Assert.Equal(36, item.Total, 6);
            Assert.Equal(12, item.ToItem().ValorUnitario, 6);

            // Surcharge applies first, then the discount on the result.
            item.TipoAcresc = TipoValor.Valor;
            // A fixed surcharge of 4 and a 10% discount: (36 + 4) × 0.9 = 36.
            item.Acrescimo = 4;
            item.TipoDesc = TipoValor.Porcentagem;
            item.Desconto = 10;
            Assert.Equal(36, item.Total, 6);
            Assert.Equal(36, item.ToItem().ValorTotal, 6);

            // As a fixed value the discount gives 36 + 4 − 10 = 30.
            item.TipoDesc = TipoValor.Valor;
            Assert.Equal(30, item.Total, 6);

            // A promotion's discount comes off before the surcharge and the discount.
            item.DescontoPromo = 50;
            // The expected 12 matches 36 halved to 18 by the promotion of 50, then + 4 − 10.
            Assert.Equal(12, item.Total, 6);
        }

        /// <summary>
        /// A box price of 60 with 6 units per box shows a unit price of 60 / 6 = 10, while the
        /// total is 2 × 60 = 120.
        /// </summary>
        [Fact]
        public void ItemService_box_price_is_split_per_unit()
        {
            AuthService.Empresa = Empresa();
            var produto = TestHome.Produto(1, 1, 60, 100);
            produto.QtdCaixa = 6;
            var item = new ItemService(Item(produto, 2));
            Assert.Equal(10, item.PrecoUnitario, 6);
            Assert.Equal(120, item.Total, 6);
        }

        /// <summary>
        /// Limits of 5 for discount and surcharge, with stock control on, are read from
        /// AuthService.Empresa when Validate runs.
        /// </summary>
        [Fact]
        public void ItemService_validate_enforces_company_limits_and_stock()
        {
            var empresa = Empresa();
            empresa.ValidaMaximoDesconto = true;
            empresa.DescontoMaximo = 5;
            empresa.ValidaMaximoAcrescimo = true;
            empresa.AcrescimoMaximo = 5;
            empresa.IsControlaEstoque = true;
            AuthService.Empresa = empresa;

            // Stock is 4 and quantity 3, so the first Validate passes.
            var item = new ItemService(Item(TestHome.Produto(1, 1, 10, 4), 3));
            item.Validate();

            // Each case breaks one rule, checks the message names it, then restores the value so
            // the next case fails for its own reason only.
            item.Desconto = 10;
            Assert.Contains("desconto", Assert.Throws<ValidateException>(() => item.Validate()).ErrorMessage);
            item.Desconto = 0;
            item.Acrescimo = 10;
            Assert.Contains("acréscimo", Assert.Throws<ValidateException>(() => item.Validate()).ErrorMessage);
            item.Acrescimo = 0;
            // Quantity 5 exceeds the stock of 4.
            item.Quantidade = 5;
            Assert.Contains("estoque", Assert.Throws<ValidateException>(() => item.Validate()).ErrorMessage);
            // A zero quantity is rejected even though it is within stock.
            item.Quantidade = 0;
            Assert.Throws<ValidateException>(() => item.Validate());
            item.Quantidade = 1;
            // The product is reached through ToItem, and the test relies on the change reaching
            // the item that Validate checks.
            item.ToItem().Produto.IsAtivo = false;
            Assert.Contains("inativo", Assert.Throws<ValidateException>(() => item.Validate()).ErrorMessage);
        }

        /// <summary>
        /// Maps an order with one percentage-based item and one value-based item into the upload
        /// JSON and checks the derived fields.
        /// </summary>
        [Fact]
        public void PedidoRequest_turns_an_order_into_the_upload_payload()
        {
            var pedido = new Pedidos
            {
                Id = 7,
                Cliente = new Clientes { Id = 3 },
                FormaPagamento = new FormaPagamento { Id = 2 },
                Vendedor = new Vendedores { Id = 5 },
                Empresa = Empresa(),
                TipoDesconto = TipoValor.Porcentagem,
                Desconto = 10,
                MeioPagamento = new KeyValue { Key = "C" }
            };
            pedido.Itens.Add(new Itens { Produto = new Produtos { Id = 11 }, Quantidade = 2, ValorUnitario = 50, ValorTotal = 100, ValorLiquido = 90, TipoDesconto = TipoValor.Porcentagem, Desconto = 10, TipoAcrescimo = TipoValor.Porcentagem, Acrescimo = 5, TabelaEscolhida = 2 });
            pedido.Itens.Add(new Itens { Produto = new Produtos { Id = 12 }, Quantidade = 1, ValorUnitario = 10, ValorTotal = 10, ValorLiquido = 8, TipoDesconto = TipoValor.Valor, Desconto = 2, TipoAcrescimo = TipoValor.Valor, Acrescimo = 1 });

            var json = JObject.FromObject(new PedidoRequestScope(new[] { pedido }));
            var enviado = json["vtPedidos"][0];
            Assert.Equal(7, (int)enviado["iPedido"]);
            Assert.Equal(3, (int)enviado["iCliente"]);
            Assert.Equal(5, (int)enviado["iVendedor"]);
            Assert.Equal(2, (int)enviado["iCondicao"]);
            Assert.Equal("C", (string)enviado["sMeioPagto"]);
            Assert.Equal("1", (string)enviado["sOpcao"]);
            // The order's 10% discount is taken from the sum of the items' ValorLiquido: 10% of
            // (90 + 8) = 9.8.
            Assert.Equal(9.8, (double)enviado["nValorDesconto"], 6);
            var itens = enviado["vtItens"];
            Assert.Equal(11, (int)itens[0]["iCodigo"]);
            // Item 0: total 100 plus a 5% surcharge gives 105, and its 10% discount is sent both
            // as value 10 and as percent 10.
            Assert.Equal(105, (double)itens[0]["nVlrTotal"], 6);
            Assert.Equal(10, (double)itens[0]["nVlrDesconto"], 6);
            Assert.Equal(10, (double)itens[0]["nPercDesconto"], 6);
            // TabelaEscolhida 2 is sent as "B"; an item with no table chosen is sent as "1".
            Assert.Equal("B", (string)itens[0]["sTabela"]);
            // Item 1: 10 plus a fixed surcharge of 1 gives 11; a value-type discount of 2 goes out
            // with percent 0.
            Assert.Equal(11, (double)itens[1]["nVlrTotal"], 6);
            Assert.Equal(0, (double)itens[1]["nPercDesconto"], 6);
            Assert.Equal(2, (double)itens[1]["nVlrDesconto"], 6);
            Assert.Equal("1", (string)itens[1]["sTabela"]);
        }

        /// <summary>
        /// Order totals are based on the items' ValorLiquido, here 180 + 20 = 200.
        /// </summary>
        [Fact]
        public void PedidosService_totals_combine_discount_and_surcharge_and_never_go_negative()
        {
            using var db = TestHome.NewDatabase();
            AuthService.Usuario = new Vendedor { Id = 5 };
            AuthService.Empresa = Empresa();
            var service = new PedidosService(db, new HttpService());
            service.NovoPedido();
            // Only ValorLiquido and ValorOriginal are set; no product is needed for the totals.
            service.AdicionarItem(new Itens { ValorLiquido = 180, ValorOriginal = 20 });
            service.AdicionarItem(new Itens { ValorLiquido = 20, ValorOriginal = 5 });

            // 10% of the 200 subtotal is 20.
            Assert.Equal(20, service.AcresDescValor(TipoValor.Porcentagem, 10), 6);
            // The expected 185 is 200 minus 10% (20) plus 5, so the first type goes with the last
            // number and the second with the third.
            Assert.Equal(185, service.Total(TipoValor.Porcentagem, TipoValor.Valor, 5, 10), 6);
            // A 500% discount would take the total below zero, and the result is held at 0.
            Assert.Equal(0, service.Total(TipoValor.Porcentagem, TipoValor.Valor, 0, 500), 6);
            // The original total sums ValorOriginal: 20 + 5 = 25.
            Assert.Equal(25, service.TotalOriginal(), 6);
        }

        /// <summary>
        /// Saving numbers orders from Config.LastIdPedido and moves stock out on save and back on
        /// delete.
        /// </summary>
        [Fact]
        public async Task SalvarPedido_numbers_new_orders_and_moves_stock_both_ways()
        {
            using var db = TestHome.NewDatabase();
            var empresa = Empresa();
            empresa.IsControlaEstoque = true;
            AuthService.Usuario = new Vendedor { Id = 5 };
            AuthService.Empresa = empresa;
            // The next order should get 41, and the stored counter should follow it.
            Config.LastIdPedido = 40;
            db.GetCollection<Empresas>().Insert(empresa);
            db.GetCollection<Clientes>().Insert(new Clientes { Id = 3, Nome = "Cliente" });
            var produto = TestHome.Produto(11, 1, 10, 8);
            db.GetCollection<Produtos>().Insert(produto);
            var service = new PedidosService(db, new HttpService());

            service.NovoPedido();
            service.AdicionarCliente(db.GetCollection<Clientes>().FindById(3));
            service.AdicionarItem(new Itens { Produto = produto, Quantidade = 3, ValorLiquido = 30 });
            await service.SalvarPedido();

            Assert.Equal(41, service.Pedido.Id);
            Assert.Equal(41, Config.LastIdPedido);
            var salvo = await service.Get(41);
            Assert.Equal("Produto 11", salvo.Itens[0].Produto.Descricao);
            // Stock 8 less the 3 sold leaves 5.
            Assert.Equal(5, db.GetCollection<Produtos>().FindById(11).Precos[0].Saldo);
            // The client's last sale is set to the order date; the 1 ms tolerance allows for
            // LiteDB storing dates at millisecond precision.
            Assert.Equal(salvo.DataLancamento, db.GetCollection<Clientes>().FindById(3).UltimaVenda, TimeSpan.FromMilliseconds(1));

            // Deleting the order removes it and returns the 3 units, so stock goes back to 8.
            Assert.True(await service.Apagar(salvo));
            Assert.Null(await service.Get(41));
            Assert.Equal(8, db.GetCollection<Produtos>().FindById(11).Precos[0].Saldo);

            // An order on the month's last day counts in the month; lists with no filter.
            db.GetCollection<FormaPagamento>().Insert(new FormaPagamento { Id = 2 });
            service.NovoPedido();
            service.AdicionarCliente(new Clientes { Id = 3 });
            service.AdicionarPagamento(new FormaPagamento { Id = 2 });
            // Stamped at 18:00 on the month's last day to test the upper edge of the month range.
            service.Pedido.DataLancamento = UltimoDiaDoMes;
            await service.SalvarPedido();
            Assert.True(service.ExistClientePedidosNoMes(3));
            // Order 41 was deleted, so this single entry is the order numbered 42.
            Assert.Single(service.PedidosNoMes());
            Assert.Single(await service.PedidosAgrupados());
            Assert.Single(await service.PedidosOrderResume());

            // A client not stored here.
            service.NovoPedido();
            // Client 4 was never inserted, yet the order still saves and takes the next number,
            // 43.
            service.AdicionarCliente(new Clientes { Id = 4 });
            await service.SalvarPedido();
            Assert.NotNull(await service.Get(43));
        }

        /// <summary>
        /// Starting from app version 2, one run migrates the cities and moves the version to 3,
        /// after which no migration is needed.
        /// </summary>
        [Fact]
        public async Task MigrationService_runs_the_cities_migration_once()
        {
            using var db = TestHome.NewDatabase();
            Config.VersionApp = 2;
            Assert.True(MigrationService.IsNeedMigration());

            await new MigrationService(db).Start();

            Assert.Equal(3, Config.VersionApp);
            Assert.False(MigrationService.IsNeedMigration());
            var cidades = db.GetCollection<Cidades>();
            Assert.Equal("CAMPINAS", cidades.FindById(2).Nome);
            // Every city id appears once after the migration.
            Assert.Equal(cidades.FindAll().Count(), cidades.FindAll().Select(c => c.Id).Distinct().Count());
        }

        /// <summary>
        /// Creates clients, filters them by the active flag and checks that reads come back as
        /// separate copies.
        /// </summary>
        [Fact]
        public async Task ServiceData_loads_active_clients_and_stores_updates()
        {
            using var db = TestHome.NewDatabase();
            AuthService.Usuario = new Vendedor { Id = 5 };
            var clientes = new ClientesService(db, new PedidosService(db, new HttpService()), new HttpService(), new CommunicationServices());

            // The first client in an empty collection gets Id 1 and is flagged as new.
            var novo = clientes.Create(new Clientes { Nome = "Novo", IsAtivo = true });
            Assert.Equal(1, novo.Id);
            Assert.True(novo.IsClienteNovo);
            // IsAtivo is left false, so this client is inactive.
            clientes.Create(new Clientes { Nome = "Inativo" });
            novo.Nome = "Renomeado";
            clientes.CreateOrUpdate(novo);
            Assert.Equal("Renomeado", Assert.Single(clientes.ListViewPagination(c => c.IsAtivo)).Cliente.Nome);

            // WaitAsync limits the wait to ten seconds so a load that never completes fails
            // instead of hanging.
            var ativos = await clientes.Get().WaitAsync(TimeSpan.FromSeconds(10));
            Assert.Equal("Renomeado", Assert.Single(ativos).Nome);
            // Editing a returned client does not change what the next Get returns.
            ativos[0].Nome = "Editado";
            Assert.Equal("Renomeado", Assert.Single(await clientes.Get()).Nome);
            db.GetCollection<Pedidos>().Insert(new Pedidos { Id = 1, Cliente = novo, DataLancamento = UltimoDiaDoMes });
            // The client's last sale is taken from the order on the month's last day.
            clientes.UpdateLastOrderInMonth();
            Assert.Equal(UltimoDiaDoMes, clientes.Get(novo.Id).UltimaVenda);
            // Removing the inactive client leaves the renamed one only.
            clientes.Delete(c => !c.IsAtivo);
            Assert.Single(clientes.List());
        }

        /// <summary>
        /// Checks that COFINS, ICMS and ICMS ST each appear after their own label in the thermal
        /// DANFE.
        /// </summary>
        [Fact]
        public void DanfeReport_prints_each_tax_under_its_own_label()
        {
            // Code page 850 is available on .NET Core only after this provider is registered.
            System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
            AuthService.Empresa = Empresa();
            var nota = new NotaFiscal
            {
                Chave = "35240100000000000000550010000000011000000010", Emissao = DateTime.Today, Itens = new System.Collections.Generic.List<NotaFiscalItem>(),
                Emitente = new NotaFiscalPessoa(), Remetente = new NotaFiscalPessoa(), Confis = 1.5, Pis = 2.5, Icms = 12.5, IcmsSt = 3.25
            };

            var texto = System.Text.Encoding.GetEncoding(850).GetString(new DanfeReport(nota, TestHome.NewHome()).GenerateThermalReport());

            // {0,7:F} right-aligns the value in seven characters with two decimals, as in the
            // report line.
            Assert.Contains(string.Format("Valor do COFINS:                         {0,7:F}", 1.5), texto);
            Assert.Contains(string.Format("Valor do ICMS:                           {0,7:F}", 12.5), texto);
            Assert.Contains(string.Format("Valor do ICMS ST:                        {0,7:F}", 3.25), texto);
        }

        /// <summary>
        /// A 16 × 2 image whose left 8 pixels are black in both rows.
        /// </summary>
        [Fact]
        public void BoletoReport_prints_the_image_as_an_ESCPOS_raster()
        {
            var dir = TestHome.NewHome();
            var path = System.IO.Path.Combine(dir, "logo.png");
            // The left half is black and the right half white, so each row packs into the bytes
            // 0xFF, 0x00.
            using (var bitmap = new SKBitmap(16, 2))
            {
                bitmap.Erase(SKColors.White);
                for (var x = 0; x < 8; x++)
                {
                    bitmap.SetPixel(x, 0, SKColors.Black);
                    bitmap.SetPixel(x, 1, SKColors.Black);
                }
                using var data = bitmap.Encode(SKEncodedImageFormat.Png, 100);
                System.IO.File.WriteAllBytes(path, data.ToArray());
            }

            var bytes = new BoletoReport(path).GenerateThermalReport();

            // ESC a 1 centres the output, GS v 0 with mode 0 prints a raster 2 bytes wide and 2
            // rows high, and ESC d 3 feeds three lines.
            Assert.Equal(new byte[] { 0x1B, 0x61, 1, 0x1D, 0x76, 0x30, 0, 2, 0, 2, 0, 0xFF, 0x00, 0xFF, 0x00, 0x1B, 0x64, 3 }, bytes);
            // With no image path only the centring and the line feed are sent.
            Assert.Equal(new byte[] { 0x1B, 0x61, 1, 0x1B, 0x64, 3 }, new BoletoReport(null).GenerateThermalReport());
            AuthService.Empresa = new Empresas { Logotipo = "logo.png" };
            // With a logo given as a bare file name, GenerateLogo returns null.
            Assert.Null(new OrderReport(new Pedidos()).GenerateLogo());
        }

        /// <summary>
        /// Writes the report over a larger existing file and checks that none of the old bytes
        /// remain.
        /// </summary>
        [Fact]
        public void PDFReport_saves_the_generated_document_over_a_longer_file()
        {
            var path = System.IO.Path.Combine(TestHome.NewHome(), "pedido.pdf");
            // 100,000 zero bytes, far longer than the generated PDF.
            System.IO.File.WriteAllBytes(path, new byte[100000]);
            var report = new Relatorio();
            report.Generate();

            report.Save(path);

            // An exact match means the file was cut to the stream's length rather than overwritten
            // only at its start.
            Assert.Equal(report.Stream.ToArray(), System.IO.File.ReadAllBytes(path));
        }
    }
}
