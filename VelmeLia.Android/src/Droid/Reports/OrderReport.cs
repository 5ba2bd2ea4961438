/*
 * Renders an order as a single-column PDF quote ("Orçamento") 440 points wide, with company and
 * seller details, client data, a product table, totals and a signature line. CreateReport first
 * lays every element into a ColumnText that has no canvas and a very tall height, recording each
 * element in _localElements through AddElementCell. Simulating that column tells it how much
 * height the content uses. It then opens a Document whose height is that measurement times
 * quantity and adds the recorded elements once per copy. Create chooses the output location by
 * Android API level.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.OS;
using Android.Util;
using iTextSharp.text;
using iTextSharp.text.pdf;
using iTextSharp.text.pdf.draw;
using VelmeLia.Core.Models;
using VelmeLia.Core.Services;
using VelmeLia.Database.Collections;
using VelmeLia.Droid.Utils;
using VelmeLia.Interfaces;
using Xamarin.Essentials;

namespace VelmeLia.Droid.Reports
{
    public class OrderReport
    {
        /// <summary>
        /// Path.Combine returns its second argument when that argument is already rooted, so for
        /// the absolute path CreateOldAndroid passes, the check is on that path as given.
        /// </summary>
        private bool IsFileExist(string filename)
        {
            var path = Android.OS.Environment.ExternalStorageDirectory.ToString();
            return System.IO.File.Exists(System.IO.Path.Combine(path, filename));           
        }

        /// <summary>
        /// Resolves the company logo file name under externalCardPath and returns null when no name
        /// is set or no file exists there.
        /// </summary>
        public iTextSharp.text.Image Logo(string externalCardPath)
        {
            var logo = AuthService.Empresa.Logotipo;

            if (string.IsNullOrEmpty(logo))
                return null;

            var logoPath = System.IO.Path.Combine(externalCardPath, logo);
            if (!File.Exists(logoPath))
                return null;

            return iTextSharp.text.Image.GetInstance(logoPath);
        }

        /// <summary>
        /// Porcentagem is taken as a percentage of total, and any other type passes value through:
        /// Porcentagem 10 with total 250 gives 25, while Valor 10 gives 10.
        /// </summary>
        public double ConvertPercToValue(TipoValor type, double value, double total)
        {
           return  type == TipoValor.Porcentagem ? (value * total ) / 100 : value;
        }

        /// <summary>
        /// Adds the order-level adjustment to the sum of per-item adjustments. The order value is
        /// converted against pedido.Total using tipoDesc. Each item's Desconto (when tipo is
        /// "desc") or Acrescimo (for any other tipo) is read as a percentage of that item's
        /// ValorTotal. Example: 5% of a 200 total gives 10, and one item with 10% on 50 adds 5. The
        /// result, 15, is printed with two decimals in the current culture and padded on the left
        /// to eight characters.
        /// </summary>
        public string CalcDescAcres(Pedidos pedido, string tipo = "acres", double value = 0, TipoValor tipoDesc = TipoValor.Valor)
        {          
            var valorConvertidoCampo1 = ConvertPercToValue(tipoDesc, value, pedido.Total);
            var valorConvertidoCampo2 = pedido.Itens.Sum(item => ConvertPercToValue(TipoValor.Porcentagem, (tipo == "desc" ? item.Desconto : item.Acrescimo), item.ValorTotal)); 

            return $"{valorConvertidoCampo1 + valorConvertidoCampo2,8:F}";
        }

        /// <summary>
        /// Each result is its own Paragraph, which is why CreateReport uses TextWriter("\n") as a
        /// blank spacer line. The fill-and-stroke render mode with a 0.1 dark-gray stroke thickens
        /// the glyphs.
        /// </summary>
        public IElement TextWriter(string text, bool isBold = false)
        {
            var font = new Font()
            {        
                Size = 18
            };
            if (isBold)
                font.SetStyle(Font.BOLD);

            var chunk = new Chunk(text, font);
            chunk.SetTextRenderMode(PdfContentByte.TEXT_RENDER_MODE_FILL_STROKE, 0.1f, BaseColor.DarkGray);
            return new Paragraph(chunk);
        }


        public IElement TextWriterLeftRight(string textLeft, string textRight)
        {
            var font = new Font()
            {
                Size = 18
            };

            // The VerticalPositionMark glue pushes whatever follows it against the right edge,
            // giving a label-left, value-right row.
            Chunk glue = new Chunk(new VerticalPositionMark());
            Paragraph p = new Paragraph{SpacingAfter = 2f ,Font = font};

            Paragraph pL = new Paragraph(textLeft);
            pL.Alignment = Element.ALIGN_LEFT;

            Paragraph pR = new Paragraph(textRight);
            pR.Alignment = Element.ALIGN_RIGHT;

            var chunkLeft = new Chunk(textLeft);
            var chunkRight = new Chunk(textRight);

            chunkLeft.SetTextRenderMode(PdfContentByte.TEXT_RENDER_MODE_FILL_STROKE, 0.1f, BaseColor.DarkGray);
            chunkRight.SetTextRenderMode(PdfContentByte.TEXT_RENDER_MODE_FILL_STROKE, 0.1f, BaseColor.Black);

            p.Add(chunkLeft);
            p.Add(glue);
            p.Add(chunkRight);

            return p;
        }

        /// <summary>
        /// Holds every element placed in the measuring column, in insertion order, so CreateReport
        /// can replay the same sequence into the real document.
        /// </summary>
        private IList<IElement> _localElements = new List<IElement>();
        /// <summary>
        /// Returns its argument unchanged so each AddElement call can record the element inline.
        /// </summary>
        private IElement AddElementCell(IElement element)
        {
            _localElements.Add(element);
            return element;
        }

        /// <summary>
        /// order.Cliente with its Cidade, order.FormaPagamento and order.Itens, and
        /// AuthService.Empresa and AuthService.Usuario, are all dereferenced directly and must be
        /// set. The stream is closed before returning.
        /// </summary>
        public void CreateReport(Pedidos order, string externalCardPath, Stream stream, Boleto boleto, int quantity)
        {           
            // The column is far taller than any report, so content never runs out of room during
            // measurement.
            var fixedheight = 100000f;
            // With a null canvas the column can only be simulated, which is all the height
            // measurement needs.
            ColumnText columnText = new ColumnText(null);
            columnText.SetSimpleColumn(440f, fixedheight, 0, 0);

            var font = new Font()
            {             
                Size = 22
            };
            font.SetStyle(Font.BOLD);

            var titleFormat = new Paragraph($"Orçamento", font);
            titleFormat.SpacingAfter = 9f;
            titleFormat.Alignment = Element.ALIGN_CENTER;
            columnText.AddElement(AddElementCell(titleFormat));


            // Ids are zero-padded to seven digits, so id 42 prints as 0000042.
            var titleOrderNumber = new Paragraph("Nº pedido: " + order.Id.ToString().PadLeft(7, '0'), font);
            titleOrderNumber.Alignment = Element.ALIGN_CENTER;
            titleOrderNumber.SpacingAfter = 9f;
            columnText.AddElement(AddElementCell(titleOrderNumber));

            var fontCenter = new Font()
            {
                Size = 18
            };

            var titleCreationDate = new Paragraph("Pedido criado em: " + order.DataLancamento.ToString("dd/MM/yyyy hh:mm"), fontCenter);
            titleCreationDate.Alignment = Element.ALIGN_CENTER;
            titleCreationDate.SpacingAfter = 9f;
            columnText.AddElement(AddElementCell(titleCreationDate));


            if (AuthService.Empresa.IsUseHeaderOnThermalPrinter)
            {
                columnText.AddElement(AddElementCell(TextWriter($"Razao Social: {AuthService.Empresa.Nome}")));
                columnText.AddElement(AddElementCell(TextWriter($"CNPJ: {AuthService.Empresa.Cnpj} - I.E: {AuthService.Empresa.InscricaoEstadual}")));
                columnText.AddElement(AddElementCell(TextWriter($"{AuthService.Empresa.Logradouro} {AuthService.Empresa.Endereco}, {AuthService.Empresa.Numero}")));
                columnText.AddElement(AddElementCell(TextWriter($"{AuthService.Empresa.Bairro} - {AuthService.Empresa.Cep}")));
                columnText.AddElement(AddElementCell(TextWriter($"Telefone: {AuthService.Empresa.Telefone}")));
            }

            columnText.AddElement(AddElementCell(TextWriter($"Vendedor: {AuthService.Usuario.Nome}")));
            columnText.AddElement(AddElementCell(TextWriter($"Celular Vendedor: {AuthService.Usuario.Celular}")));
            columnText.AddElement(AddElementCell(TextWriter("\n")));

            // One separator instance is reused at every divider, in the column and in each
            // replayed copy.
            var separator = new LineSeparator(2f, 98f, BaseColor.Black, Element.ALIGN_LEFT, 1);
            columnText.AddElement(AddElementCell(separator));
            columnText.AddElement(AddElementCell(TextWriter("\n")));

            columnText.AddElement(AddElementCell(TextWriter("Dados do Cliente", true)));


            columnText.AddElement(AddElementCell(TextWriter(order.Cliente.Nome)));
            columnText.AddElement(AddElementCell(TextWriter(order.Cliente.Fantasia)));
            columnText.AddElement(AddElementCell(TextWriter($"CNPJ: {order.Cliente.Cnpj} - I.E: {order.Cliente.Inscricao}")));
            columnText.AddElement(AddElementCell(TextWriter($"{order.Cliente.Logradouro}, {order.Cliente.Endereco}, {order.Cliente.Numero} - {order.Cliente.Bairro} - {order.Cliente.Cep} {order.Cliente.Cidade.Nome}")));
            columnText.AddElement(AddElementCell(TextWriter($"Telefone: {order.Cliente.Telefone}")));
            columnText.AddElement(AddElementCell(TextWriter("\n")));

            columnText.AddElement(AddElementCell(separator));
            columnText.AddElement(AddElementCell(TextWriter($"Condição de pagamento: {order.FormaPagamento.Nome}")));

            columnText.AddElement(AddElementCell(TextWriter("\n")));

            columnText.AddElement(AddElementCell(TextWriter("PRODUTOS:", true)));
      
            // The table has twelve borderless columns. The header row spans 1+4+1+2+2+2 = 12,
            // because a colSpan of 0 leaves the default span of one.
            var tableProducts = new PdfPTable(12);           
            tableProducts.DefaultCell.Border = 0;
            tableProducts.WidthPercentage = 100;

            var cellCode = AddCellData("Cod", 0, 16, true);
            var cellDescription = AddCellData("Descrição", 4, 16, true);
            var cellUn= AddCellData("UN", 0, 16, true);
            var cellQtd = AddCellData("Qtd", 2, 16, true);
            var cellUint = AddCellData("V.Unit", 2, 16, true);
            var cellTotal = AddCellData("Total", 2, 16, true);


            tableProducts.AddCell(cellCode);
            tableProducts.AddCell(cellDescription);
            tableProducts.AddCell(cellUn);
            tableProducts.AddCell(cellQtd);
            tableProducts.AddCell(cellUint);
            tableProducts.AddCell(cellTotal);


            // Each item fills two full rows. The first holds code (1) and description (11). The
            // second holds an empty cell (1), an empty divider (4), then unit (1), quantity (2),
            // unit price (2) and total (2), placing them under the UN, Qtd, V.Unit and Total
            // headers.
            foreach (var item in order.Itens)
            {
                var cellItemCode = AddCellData(item.Produto.Id.ToString());
                // Descriptions longer than 34 characters are cut to their first 34.
                var cellItemDescription = AddCellData(item.Produto.Descricao.Length > 34 ? item.Produto.Descricao.Substring(0, 34) : item.Produto.Descricao, 11, 16);
                var cellUnit = AddCellData("", 1);
                var cellDivider = AddCellData("", 4);
                var cellUnProduct = AddCellData(item.Produto.Unidade);
                var cellQuantity = AddCellData(item.Quantidade.ToString("F"), 2);
                var cellValue = AddCellData(item.ValorUnitario.ToString("n2"), 2);
                var cellValueTotal = AddCellData(item.ValorTotal.ToString("n2"), 2);


                tableProducts.AddCell(cellItemCode);
                tableProducts.AddCell(cellItemDescription);
                tableProducts.AddCell(cellUnit);
                tableProducts.AddCell(cellDivider);
                tableProducts.AddCell(cellUnProduct);
                tableProducts.AddCell(cellQuantity);
                tableProducts.AddCell(cellValue);
                tableProducts.AddCell(cellValueTotal);
            }



           columnText.AddElement(AddElementCell(tableProducts));

            columnText.AddElement(AddElementCell(TextWriter("\n")));
            columnText.AddElement(AddElementCell(separator));
            columnText.AddElement(AddElementCell(TextWriter("\n")));



            // The products total multiplies ValorOriginal by Quantidade, whereas the item rows
            // above show ValorTotal.
            columnText.AddElement(AddElementCell(TextWriterLeftRight("Valor total dos produtos", order.Itens.Sum(item => item.ValorOriginal * item.Quantidade).ToString("n2"))));
            columnText.AddElement(AddElementCell(TextWriterLeftRight("Acrescimo:", CalcDescAcres(order, "acres", order.Acrescimo, order.TipoAcrescimo))));
            columnText.AddElement(AddElementCell(TextWriterLeftRight("Desconto:", CalcDescAcres(order, "desc", order.Desconto, order.TipoDesconto))));
            columnText.AddElement(AddElementCell(TextWriterLeftRight("Valor Final:", order.Total.ToString("F"))));




            columnText.AddElement(AddElementCell(TextWriter("\n")));
            columnText.AddElement(AddElementCell(TextWriter("\n")));

            columnText.AddElement(AddElementCell(new LineSeparator(2f, 70, BaseColor.Black, Element.ALIGN_CENTER, 1)));
            var signatureTitle = new Paragraph("Assinatura", fontCenter);
            signatureTitle.Alignment = Element.ALIGN_CENTER;
            columnText.AddElement(AddElementCell(signatureTitle));
            columnText.AddElement(AddElementCell(TextWriter("\n")));

            var titleFooter = new Paragraph("Emitido por VelmeLia\nwww.fornecedor.example", fontCenter);
            titleFooter.Alignment = Element.ALIGN_CENTER;
            columnText.AddElement(AddElementCell(titleFooter));

            columnText.AddElement(AddElementCell(TextWriter("\n")));
            columnText.AddElement(AddElementCell(TextWriter("\n")));
            columnText.AddElement(AddElementCell(TextWriter("\n")));
            columnText.AddElement(AddElementCell(TextWriter("\n")));
            // Go(true) simulates the layout without drawing and moves YLine down to where the last
            // element ended.
            columnText.Go(true);
            // fixedheight minus this value is the content height. For example, content ending at
            // 99200 uses 800 points, and with quantity 2 the page becomes 1600 points tall.
            var lineY = columnText.YLine;

            var document = new Document(new iTextSharp.text.Rectangle(440f, (fixedheight - lineY) * quantity), 1, 1, 1, 1);
            var writer = PdfWriter.GetInstance(document, stream);
            
            document.Open();

            // The same element objects are added once per copy in their recorded order, so every
            // copy is identical.
            for (var index = 0; index < quantity; index++)
            {
                foreach (var element in _localElements)
                {
                    document.Add(element);
                }
            }

            // The document is closed first so the PDF is finished before the writer and the
            // caller's stream are closed.
            document.Close();
            writer.Close();
            stream.Close();
        }

        /// <summary>
        /// Writes the report into a VelmeLia folder under the external storage root, creating the
        /// folder when missing, and returns the new file's full path.
        /// </summary>
        public string CreateOldAndroid(Pedidos order, string externalCardPath = null, Boleto boleto = null, int quantity = 1)
        {
            var path = Android.OS.Environment.ExternalStorageDirectory + "/VelmeLia";

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            var file = path + $"/boleto{new Random().Next()}.pdf";

            // FileMode.OpenOrCreate does not truncate, so an existing longer file would keep
            // trailing bytes past the new PDF. Deleting it first prevents that.
            if (IsFileExist(file))
            {
                System.IO.File.Delete(file);
            }

            using FileStream fileStream = new FileStream(file, FileMode.OpenOrCreate);

            CreateReport(order, externalCardPath, fileStream, boleto, quantity);
            return file;
        }

        /// <summary>
        /// Writes the report to the Xamarin.Essentials cache directory under a random order{n}.pdf
        /// name and returns that path.
        /// </summary>
        public string CreateNewAndroid(Pedidos order, string externalCardPath = null, Boleto boleto = null, int quantity = 1)
        {          
            var fileName = $"Order{new Random().Next()}";
            var file = Xamarin.Essentials.FileSystem.CacheDirectory + $"/order{new Random().Next()}.pdf"; 

            using FileStream fileStream = new FileStream(file, FileMode.OpenOrCreate);

            CreateReport(order, externalCardPath, fileStream, boleto, quantity);
            return file;
        }

        /// <summary>
        /// API level 30 and above write to the cache directory, and earlier levels write to the
        /// external storage folder.
        /// </summary>
        public string Create(Pedidos order, string externalCardPath = null, Boleto boleto = null, int quantity = 1, OrderResumeData orderResumeData = null)
        {
            var pdfPath = "";

            if ((int)Build.VERSION.SdkInt >= 30)
            {
                pdfPath = CreateNewAndroid(order, externalCardPath,  boleto, quantity);
            }
            else
            {
                pdfPath = CreateOldAndroid(order, externalCardPath,  boleto, quantity);
            }

            return pdfPath;
        }

        /// <summary>
        /// Builds a borderless, vertically centered cell with 0.5 padding that holds one chunk
        /// stroked like TextWriter's. A colSpan of 0 or less keeps the default span of one.
        /// </summary>
        private PdfPCell AddCellData(string text, int colSpan = 0, float size = 16, bool isBold = false)
        {
            var cell = new PdfPCell();
            cell.Padding = 0.5f;
            if (colSpan > 0)
                cell.Colspan = colSpan;
            cell.VerticalAlignment = Element.ALIGN_MIDDLE;
            var font = new Font()
            {  
                Size = size
            };
            if (isBold)
                font.SetStyle(Font.BOLD);

            var chunk = new Chunk(text, font);
            chunk.SetTextRenderMode(PdfContentByte.TEXT_RENDER_MODE_FILL_STROKE, 0.1f, BaseColor.DarkGray);
            cell.AddElement(chunk);       

            cell.Border = 0;
            return cell;
        }
    }
}
