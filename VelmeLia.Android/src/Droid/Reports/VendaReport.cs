/*
 * Builds an A4 sales-order PDF with iTextSharp and stores it on Android. Create picks the storage
 * route by API level. Android 11 and later insert a MediaStore entry and return its content URI.
 * Earlier releases write a file under external storage and return its path. Both routes hand an
 * output stream to CreateReport. CreateReport lays out the optional logo, the order number, the
 * company and customer tables, and the products table with totals, then closes the document,
 * writer and stream. Boleto, Order and OrderResume hand the same kind of request to other report
 * classes.
 */
using System;
using System.IO;
using Android.OS;
using Android.Provider;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Rg.Plugins.Popup.Droid.Services;
using VelmeLia.Core.Models;
using VelmeLia.Core.Services;
using VelmeLia.Interfaces;
using Xamarin.Essentials;
using Pedidos = VelmeLia.Database.Collections.Pedidos;

namespace VelmeLia.Droid.Reports
{
    public class VendaReport : IReportGeneration
    {
        /// <summary>
        /// When the second argument to Path.Combine is rooted, the result is that argument
        /// unchanged. CreateOldAndroid passes an absolute path, so the check simply tests that
        /// path.
        /// </summary>
        private bool IsFileExist(string filename)
        {
            var android_files = Android.OS.Environment.ExternalStorageDirectory.ToString();
            var filePath = System.IO.Path.Combine(android_files, filename);
            return File.Exists(filePath);
        }

        /// <summary>
        /// Returns null when the company has no logo name or the file is not found in the given
        /// directory, so callers must check for null.
        /// </summary>
        public iTextSharp.text.Image Logo(string externalCardPath)
        {
            var logoPath = AuthService.Empresa.Logotipo;
            if(!string.IsNullOrEmpty(logoPath))
            {
                string filePath = Path.Combine(externalCardPath, logoPath);
                if(File.Exists(filePath))
                {
                    return iTextSharp.text.Image.GetInstance(filePath);
                }
            }
            return null;
        }

        public void CreateReport(Pedidos order, string externalCardPath, Stream stream)
        {
            // The margins are left, right, top and bottom, in points.
            Document doc = new Document(PageSize.A4, 20f, 20f, 25f, 25f);
            PdfWriter writer = iTextSharp.text.pdf.PdfWriter.GetInstance(doc, stream);
            // The logo is resolved against the app cache directory from Xamarin.Essentials.
            var path = FileSystem.CacheDirectory;

            // The document must be opened before any element is added.
            doc.Open();

            if(path != null)
            {
                var logo = Logo(path);
                if(logo != null)
                {
                    // ScaleToFit keeps the aspect ratio while fitting the image inside 75 by 75
                    // points.
                    logo.ScaleToFit(75f, 75f);
                    logo.Alignment = Element.ALIGN_CENTER;
                    if(logo != null)
                    {
                        doc.Add(logo);
                    }
                }
            }

            var fontHeader = new Font() { Size = 12 };

            // The id is zero-padded to seven characters, so Id 42 prints as "0000042". Longer ids
            // print unpadded.
            var pedidoNumber = new Paragraph($"Nº pedido: {order.Id.ToString().PadLeft(7, '0')}", fontHeader);
            pedidoNumber.Alignment = Element.ALIGN_LEFT;
            pedidoNumber.SpacingAfter = 9f;
            doc.Add(pedidoNumber);

            // Each row's column spans add up to the three columns, as in Razão Social 2 plus CNPJ
            // 1, and then Endereço 3. This keeps every cell in its intended row.
            var headerEmpresaTable = new PdfPTable(3) { WidthPercentage = 100 };

            headerEmpresaTable.AddCell(AddCellData("Razão Social", $"{order.Empresa.Nome}", 2));
            headerEmpresaTable.AddCell(AddCellData("CNPJ", $"{order.Empresa.Cnpj}"));
            headerEmpresaTable.AddCell(AddCellData("Endereço", $"{order.Empresa.Logradouro} {order.Empresa.Endereco}, {order.Empresa.Numero} - {order.Empresa.Bairro}", 3));
            headerEmpresaTable.AddCell(AddCellData("CEP", $"{order.Empresa.Cep}"));
            headerEmpresaTable.AddCell(AddCellData("Telefone", $"{order.Empresa.Telefone}", 2));
            headerEmpresaTable.AddCell(AddCellData("Vendedor", $"{order.Vendedor.Nome}", 3));

            var fontTitle = new Font() { Size = 9 };
            fontTitle.SetStyle(Font.BOLD);
            doc.Add(headerEmpresaTable);

            var saleDataTitle = new Paragraph($"Dados do cliente", fontTitle);
            saleDataTitle.SpacingAfter = 7f;
            doc.Add(saleDataTitle);

            // This table uses the same three-column layout: 3, then 2+1, then 2+1, and every later
            // cell spans the full width.
            var customersDataTable = new PdfPTable(3) { WidthPercentage = 100 };
            customersDataTable.AddCell(AddCellData("Nome/Razão Social", $"{order.Cliente.Id.ToString()} - {order.Cliente.Nome}", 3));
            customersDataTable.AddCell(AddCellData("Nome Fantasia", $"{order.Cliente.Fantasia}", 2));
            customersDataTable.AddCell(AddCellData("CPF/CNPJ", $"{order.Cliente.Cnpj}"));
            customersDataTable.AddCell(AddCellData("Endereço", $"{order.Cliente.Endereco}, {order.Cliente.Numero} - {order.Cliente.Bairro}", 2));
            customersDataTable.AddCell(AddCellData("Cidade", $"{order.Cliente.NomeCidade}"));

            if(AuthService.Empresa.isMindy)
            {
                customersDataTable.AddCell(AddCellData("Forma Pagamento", order.MeioPagamento.Value, 3));
                customersDataTable.AddCell(AddCellData("Estabelecimento", order.Estabelecimento.Value, 3));
                customersDataTable.AddCell(AddCellData("Tipo Orçamento", order.TipoOrcamento.Value, 3));
                customersDataTable.AddCell(AddCellData("Opçao", order.Opcao.Value, 3));
            }

            customersDataTable.AddCell(AddCellData("Condição de Pagamento", $"{order.FormaPagamento.Nome}", 3));
            customersDataTable.AddCell(AddCellData("Observação", $"{order.Observacao}", 3));

            doc.Add(customersDataTable);

            var productsTitle = new Paragraph($"Produtos", fontTitle);
            productsTitle.SpacingAfter = 7f;
            doc.Add(productsTitle);

            // This is true when no item has a positive discount or surcharge, including when Itens
            // is empty. In that case the two adjustment columns are left out.
            var hasntInterestOrDiscount = !order.Itens.Exists(item => item.Desconto > 0 || item.Acrescimo > 0);

            // The base layout is Código 1 + Nome 2 + Quantidade 1 + Unitário 1 + Total Bruto 1 +
            // Total Líquido 1 = 7 columns. Desconto and Acréscimo add two more, for 9.
            var productsTable = new PdfPTable(hasntInterestOrDiscount ? 7 : 9) { WidthPercentage = 100 };

            productsTable.AddCell(AddHeader("Código"));
            productsTable.AddCell(AddHeader("Nome", 2));
            productsTable.AddCell(AddHeader("Quantidade"));
            productsTable.AddCell(AddHeader("Unitário"));
            if(!hasntInterestOrDiscount)
            {
                productsTable.AddCell(AddHeader("Desconto"));
                productsTable.AddCell(AddHeader("Acréscimo"));
            }

            productsTable.AddCell(AddHeader("Total Bruto"));
            productsTable.AddCell(AddHeader("Total Líquido"));

            // Each item fills exactly one table row, with cells in the same order as the headers
            // above.
            foreach(var item in order.Itens)
            {
                productsTable.AddCell(AddRow($"{item.Produto.Id}", 0, 30));
                productsTable.AddCell(AddRow($"{item.Produto.Descricao}", 2));
                productsTable.AddCell(AddRow($"{item.Quantidade}"));
                // The "c" format uses the current culture's currency symbol and decimal style.
                productsTable.AddCell(AddRow($"{item.ValorUnitario.ToString("c")}"));
                if(!hasntInterestOrDiscount)
                {
                    // A Valor type prints as currency. Any other type prints the raw number with a
                    // percent sign, so 5 becomes "5%".
                    if(item.TipoDesconto == VelmeLia.Database.Collections.TipoValor.Valor)
                    {
                        productsTable.AddCell(AddRow($"{item.Desconto.ToString("c")}"));
                    }
                    else
                    {
                        productsTable.AddCell(AddRow($"{item.Desconto.ToString()}%"));
                    }

                    if(item.TipoAcrescimo == VelmeLia.Database.Collections.TipoValor.Valor)
                    {
                        productsTable.AddCell(AddRow($"{item.Acrescimo.ToString("c")}"));
                    }
                    else
                    {
                        productsTable.AddCell(AddRow($"{item.Acrescimo.ToString()}%"));
                    }
                }
                productsTable.AddCell(AddRow($"{item.ValorTotal.ToString("c")}"));
                productsTable.AddCell(AddRow($"{item.ValorLiquido.ToString("c")}"));
            }

            // A blank spacer cell pushes the totals to the right edge. With 9 columns the widths
            // are 5+2+2, and with 7 they are 3+2+2. When only the total is shown, the spacer grows
            // to 7 or 5 so the row still adds up.
            if(AuthService.Empresa.IsAcreDescGeral && order.ValorDesconto > 0)
            {
                productsTable.AddCell(AddRow("", hasntInterestOrDiscount ? 3 : 5));
                productsTable.AddCell(AddRow($"Acres/Desc: {order.ValorDesconto.ToString("c")}", 2, 0, Element.ALIGN_RIGHT));
                productsTable.AddCell(AddRow($"Total: {order.Total.ToString("c")}", 2, 0, Element.ALIGN_RIGHT));
            }
            else
            {
                productsTable.AddCell(AddRow("", hasntInterestOrDiscount ? 5 : 7));
                productsTable.AddCell(AddRow($"Total: {order.Total.ToString("c")}", 2, 0, Element.ALIGN_RIGHT));
            }

            doc.Add(productsTable);

            // The document is closed first so iTextSharp writes out the finished PDF, then the
            // writer, then the caller's stream.
            doc.Close();
            writer.Close();
            stream.Close();
        }

        /// <summary>
        /// Path for releases before Android 11, writing directly under a VelmeLia folder on
        /// external storage.
        /// </summary>
        public string CreateOldAndroid(Pedidos order, string externalCardPath = default)
        {
            var documentPath = Android.OS.Environment.ExternalStorageDirectory.ToString() + "/VelmeLia";
            if(!Directory.Exists(documentPath))
            {
                Directory.CreateDirectory(documentPath);
            }

            // The name joins "pedido", the order id and a random number from 0 to 99998 with no
            // separator. For example, id 12 and random 345 give pedido12345.pdf.
            var userpath = documentPath + "/pedido" + order.Id.ToString() + new Random().Next(99999).ToString() + ".pdf";
            if(IsFileExist(userpath))
            {
                // The old file is removed because FileMode.OpenOrCreate does not truncate. Without
                // the delete, a shorter new PDF would leave trailing bytes from the previous file.
                File.Delete(userpath);
            }

            // CreateReport closes the stream; the using closes it too when CreateReport throws.
            using FileStream fs = new FileStream(userpath, FileMode.OpenOrCreate);
            CreateReport(order, externalCardPath, fs);

            return userpath;
        }

        /// <summary>
        /// Android 11 and later path: the file is registered with MediaStore under
        /// Documents/velmeLiaReports, and the content URI string is returned instead of a file
        /// path.
        /// </summary>
        public string CreateNewAndroid(Pedidos order, string externalCardPath = default)
        {
            // The display name has no extension. The type comes from the MIME value set below.
            var name = "pedido" + new Random().Next(99999).ToString();

            Android.Content.ContentValues values = new Android.Content.ContentValues();
            values.Put(MediaStore.IMediaColumns.DisplayName, name);
            values.Put(MediaStore.IMediaColumns.MimeType, "application/pdf");
            values.Put(MediaStore.IMediaColumns.RelativePath, Android.OS.Environment.DirectoryDocuments + "/velmeLiaReports/");

            // The resolver is taken from the application context held by the CurrentActivity
            // plugin.
            var contentResolver = Plugin.CurrentActivity.CrossCurrentActivity.Current.AppContext.ContentResolver;
            // Insert creates the MediaStore row and returns its URI. That URI is then opened for
            // writing and returned to the caller as the report's location.
            var uri = contentResolver.Insert(MediaStore.Files.GetContentUri("external"), values);
            using var stream = contentResolver.OpenOutputStream(uri, "w");

            CreateReport(order, externalCardPath, stream);

            return uri.ToString();
        }

        public string Create(Pedidos order, string externalCardPath = null, Database.Collections.Boleto boleto = null, int quantity = 1,
            OrderResumeData orderResumeData = null)
        {
            // BuildVersionCodes.R corresponds to API level 30, Android 11.
            if(Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.R)
            {
                return CreateNewAndroid(order, externalCardPath);
            }
            else
            {
                return CreateOldAndroid(order, externalCardPath);
            }
        }

        /// <summary>
        /// Header cells use an 8-point bold font. A colSpan of zero or less keeps the default span
        /// of one column.
        /// </summary>
        private static PdfPCell AddHeader(string header, int colSpan = 0)
        {
            var result = new PdfPCell();

            var font = new Font() { Size = 8 };
            font.SetStyle(Font.BOLD);

            if(colSpan > 0)
            {
                result.Colspan = colSpan;
            }

            result.AddElement(new Phrase(header, font));

            return result;
        }

        /// <summary>
        /// Body cells use an 8-point regular font. The requested alignment is set on the cell
        /// itself.
        /// </summary>
        private static PdfPCell AddRow(string text, int colSpan = 0, int width = 0, int textAlign = Element.ALIGN_LEFT)
        {
            var result = new PdfPCell();
            result.HorizontalAlignment = textAlign;

            var font = new Font() { Size = 8 };

            if(colSpan > 0)
            {
                result.Colspan = colSpan;
            }

            result.AddElement(new Phrase(text, font));

            return result;
        }

        /// <summary>
        /// The uppercased label is stacked above its value inside one cell, at 5 and 9 points.
        /// </summary>
        private static PdfPCell AddCellData(string label, string text, int colSpan = 0)
        {
            var result = new PdfPCell();

            if(colSpan > 0)
            {
                result.Colspan = colSpan;
            }

            result.AddElement(new Phrase(label.ToUpper(), new Font() { Size = 5 }));
            result.AddElement(new Phrase(text, new Font() { Size = 9 }));

            return result;
        }

        /// <summary>
        /// Delegates to a separate BoletoReport and returns whatever its Create returns.
        /// </summary>
        public string Boleto(Pedidos order, string externalCardPath = null, Database.Collections.Boleto boleto = null)
        {
            var report = new BoletoReport();
            return report.Create(order, externalCardPath, boleto);
        }

        public string Order(Pedidos order, string externalCardPath = null, int quantity = 1)
        {
            var report = new OrderReport();
            return report.Create(order, externalCardPath, null, quantity);
        }

        public string OrderResume(OrderResumeData orderResumeData, string externalCardPath = null, int quantity = 1)
        {
            var report = new OrdersResumeReport();
            // No order or boleto is passed here; the summary content travels only in
            // orderResumeData.
            return report.Create(default, externalCardPath, default, quantity, orderResumeData);
        }
    }
}
