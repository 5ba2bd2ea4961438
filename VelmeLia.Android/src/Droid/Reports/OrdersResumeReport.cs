/*
 * Builds a sales summary PDF for the signed-in seller. It shows a title, the generation time, the
 * seller's name and two name and total tables, for customers and for payment methods, taken from
 * OrderResumeData. CreateReport first lays the elements out in a simulated ColumnText to measure
 * their height. It then sizes one 440-point-wide page to hold quantity copies and adds the same
 * elements once per copy. Every element passes through AddElementCell, which records it in
 * _localElements for that replay. Create chooses the app cache on API 30 and above, or a VelmeLia
 * folder under external storage below it. It returns the written path without rotating the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Provider;
using Android.Widget;
using iTextSharp.text;
using iTextSharp.text.pdf;
using iTextSharp.text.pdf.draw;
using Plugin.CurrentActivity;
using Prism.Services;
using VelmeLia.Core.Models;
using VelmeLia.Core.Services;
using VelmeLia.Database.Collections;
using VelmeLia.Interfaces;
using Xamarin.Essentials;
using Color = iTextSharp.text.BaseColor;
using Environment = Android.OS.Environment;
using Font = iTextSharp.text.Font;
using Image = iTextSharp.text.Image;
using PdfWriter = iTextSharp.text.pdf.PdfWriter;

namespace VelmeLia.Droid.Reports
{
    public class OrdersResumeReport: IReportGeneration
    {
    	/// <summary>
    	/// Path.Combine returns a rooted second argument as is, so the absolute path from
    	/// CreateOldAndroid is checked directly.
    	/// </summary>
    	private bool IsFileExist(string filename)
        {
            var cardPath = Environment.ExternalStorageDirectory.ToString();

            return File.Exists(Path.Combine(cardPath, filename));
        }
    	/// <summary>
    	/// Returns null unless the company has a logo name and that file exists under
    	/// externalCardPath.
    	/// </summary>
    	public Image Logo(string externalCardPath)
        {
            var logoName = AuthService.Empresa.Logotipo;
            if (!string.IsNullOrEmpty(logoName))
            {
                var stringPath = Path.Combine(externalCardPath, logoName);
                if (File.Exists(stringPath))
                {
                    return Image.GetInstance(stringPath);
                }
            }

            return null;
        }

        /// <summary>
        /// With Porcentagem, value is a percentage of total: value 10 and total 250 give 25. Any
        /// other type returns value unchanged.
        /// </summary>
        public double ConvertPercToValue(TipoValor type, double value, double total)
        {
            if (type == TipoValor.Porcentagem)
                return ((value * total) / 100);
            else
                return value;
        }

        /// <summary>
        /// Adds the order-level amount, converted against pedido.Total, to the sum of each item's
        /// discount when tipo is "desc", or each item's surcharge for any other tipo. Item amounts
        /// are always taken as percentages of the item's ValorTotal. For example, a fixed 5 plus
        /// items at 10% of 100 and 0% of 50 gives 15. The F format pads that right-aligned to width
        /// 8.
        /// </summary>
        public string CalcDescAcres(Pedidos pedido, string tipo = "acres", double value = 0, TipoValor tipoDesc = TipoValor.Valor)
        {
            var porcValue = ConvertPercToValue(tipoDesc, value, pedido.Total);

            var itemsValue = pedido.Itens.Sum(item => ConvertPercToValue(TipoValor.Porcentagem, tipo == "desc" ? item.Desconto : item.Acrescimo, item.ValorTotal));

            return $"{porcValue + itemsValue,8:F}";
        }

        /// <summary>
        /// Wraps text in an 18-point paragraph, optionally bold. The fill-and-stroke mode draws a
        /// 0.10-point dark-gray outline that thickens the glyphs. Passing "\n" yields a blank line
        /// used as spacing.
        /// </summary>
        public IElement TextWriter(string text, bool isBold = false)
        {
            var font = new Font()
            {
                Size = 18
            };
            if (isBold)
            {
                font.SetStyle(Font.BOLD);
            }
            var chunk = new Chunk(text, font);
            chunk.SetTextRenderMode(PdfContentByte.TEXT_RENDER_MODE_FILL_STROKE, 0.10f, Color.DarkGray);
            return new Paragraph(chunk);

        }

        /// <summary>
        /// The VerticalPositionMark glue pushes everything after it to the right edge, so the left
        /// text starts at the margin and the right text ends at the other margin on the same line.
        /// </summary>
        public IElement TextWriterLeftRight(string textLeft, string textRight)
        {
            var font = new Font()
            {
                Size = 18
            };

            var glue = new Chunk(new VerticalPositionMark());
            var p = new Paragraph();

            p.SpacingAfter = 2;

            p.Font = font;
            var paragraphLeft = new Paragraph(textLeft);
            paragraphLeft.Alignment = Element.ALIGN_LEFT;
            var paragraphRight = new Paragraph(textRight);
            paragraphLeft.Alignment = Element.ALIGN_RIGHT;
            var chunkLeft = new Chunk(textLeft);
            var chunkRight = new Chunk(textRight);
            chunkLeft.SetTextRenderMode(PdfContentByte.TEXT_RENDER_MODE_FILL_STROKE, 0.10f, Color.DarkGray);
            chunkRight.SetTextRenderMode(PdfContentByte.TEXT_RENDER_MODE_FILL_STROKE, 0.10f, Color.Black);
            p.Add(chunkLeft);
            p.Add(glue);
            p.Add(chunkRight);
            return p;

        }
        /// <summary>
        /// Holds the elements added during the measuring pass, in order, so the same objects can be
        /// added again to the real document.
        /// </summary>
        List<IElement> _localElements = new List<IElement>();
        private IElement AddElementCell(IElement element)
        {
            _localElements.Add(element);

            return element;
        }
        /// <summary>
        /// Lays out the report in two passes, because the page height has to be known before the
        /// Document is created. The first pass only measures, and the second writes the same
        /// elements quantity times.
        /// </summary>
        public void CreateReport(Pedidos order, string externalCardPath, Stream stream, Boleto boleto, int quantity, OrderResumeData orderResumeData)
        {
            // The column is made very tall so that the measuring pass never runs out of room. A
            // ColumnText with a null canvas can only simulate, which is all this pass needs.
            var height = 100000f;
            ColumnText ct = new ColumnText(null);
            // iText orders the corners itself, giving a column 440 points wide whose top is at
            // 100000.
            ct.SetSimpleColumn(440, height, 0, 0);


            Font titleFont = new Font
            {
                Size = 22
            };

            titleFont.SetStyle(Font.BOLD);
            var title = new Paragraph($"Relatório de vendas", titleFont);
            title.SpacingAfter = 9;
            title.Alignment = Element.ALIGN_CENTER;
            ct.AddElement(AddElementCell(title));

            var dateFont = new Font
            {
                Size = 18
            };
            var generationDate = new Paragraph($"Gerado em: {DateTime.Now.ToString("dd/MM/yyyy hh:mm")}", dateFont);
            generationDate.Alignment = Element.ALIGN_CENTER;
            generationDate.SpacingAfter = 9;
            ct.AddElement(AddElementCell(generationDate));

            // A 2-point black rule across 98% of the width, offset 1 point.
            LineSeparator separator = new LineSeparator(2, 98, Color.Black, Element.ALIGN_LEFT, 1);
            ct.AddElement(AddElementCell(separator));

            //spaces
            ct.AddElement(AddElementCell(TextWriter("\n", false)));

            ct.AddElement(AddElementCell(TextWriter($"Vendedor {AuthService.Usuario.Nome}", true)));
            //spaces
            ct.AddElement(AddElementCell(TextWriter("\n", false)));
            ct.AddElement(AddElementCell(TextWriter("Clientes", true)));

            // Twelve columns, so each row is a 10-span name and a 2-span total.
            var tableCli = new PdfPTable(12);

            tableCli.DefaultCell.Border = Rectangle.NO_BORDER;
            tableCli.WidthPercentage = 100;
            tableCli.AddCell(AddCellData("Nome", 10, 16, true));
            tableCli.AddCell(AddCellData("Total", 2, 16, true));
            // Each customer adds one row, with the value in n2 format: a thousands separator and
            // two decimals.
            foreach (var item in orderResumeData.Customer)
            {
                tableCli.AddCell(AddCellData(item.Name, 10, 16));
                tableCli.AddCell(AddCellData(item.Value.ToString("n2"), 2, 16));
            }

            // An empty row separates the listed customers from the grand total.
            tableCli.AddCell(AddCellData("", 10, 16));
            tableCli.AddCell(AddCellData("", 2, 16));

            tableCli.AddCell(AddCellData("Total Geral", 10, 16));
            // The grand total is summed from the same list, so an empty list shows just the
            // headers, a blank row and a total of 0.
            tableCli.AddCell(AddCellData(orderResumeData.Customer.Sum(c => c.Value).ToString("n2"), 2, 16));
            ct.AddElement(AddElementCell(tableCli));

            ct.AddElement(AddElementCell(TextWriter("\n", false)));
            ct.AddElement(AddElementCell(TextWriter("Forma de Pagamento", true)));

            var tableFoPa = new PdfPTable(12);

            tableFoPa.DefaultCell.Border = Rectangle.NO_BORDER;
            tableFoPa.WidthPercentage = 100;
            tableFoPa.AddCell(AddCellData("Nome", 10, 16, true));
            tableFoPa.AddCell(AddCellData("Total", 2, 16, true));
            foreach (var item in orderResumeData.PaymentMethods)
            {
                tableFoPa.AddCell(AddCellData(item.Name, 10, 16));
                tableFoPa.AddCell(AddCellData(item.Value.ToString("n2"), 2, 16));
            }

            tableFoPa.AddCell(AddCellData("", 10, 16));
            tableFoPa.AddCell(AddCellData("", 2, 16));

            tableFoPa.AddCell(AddCellData("Total Geral", 10, 16));
            tableFoPa.AddCell(AddCellData(orderResumeData.PaymentMethods.Sum(c => c.Value).ToString("n2"), 2, 16));
            ct.AddElement(AddElementCell(tableFoPa));

            //spaces
            ct.AddElement(AddElementCell(TextWriter("\n", false)));
            ct.AddElement(AddElementCell(TextWriter("\n", false)));
            ct.AddElement(AddElementCell(TextWriter("\n", false)));
            ct.AddElement(AddElementCell(TextWriter("\n", false)));

            // Simulating moves YLine down to just below the last element without drawing anything.
            ct.Go(true);
            var lineY = ct.YLine;
            // The height of one copy is what the simulation used. If the content ends at YLine
            // 99200, one copy is 800 points, so quantity 3 gives a page 440 by 2400.
            var document = new Document(new Rectangle(440, (height - lineY) * quantity), 1, 1, 1, 1);

            var writer = PdfWriter.GetInstance(document, stream);

            document.Open();

            // Each pass adds the recorded elements again in their original order, stacking the
            // copies down the single tall page.
            for (int copy = 0; copy < quantity; copy++)
            {
                foreach (var element in _localElements)
                {
                    document.Add(element);
                }
            }
            // Closing the document writes the PDF out. The stream is closed here, so the caller
            // receives a finished file.
            document.Close();
            writer.Close();
            stream.Close();

        }

        /// <summary>
        /// Same flow as the slip report, including the boleto file-name prefix.
        /// </summary>
        public string CreateOldAndroid(Pedidos order, string externalCardPath = null, Boleto boleto = null, int quantity = 1, OrderResumeData orderResumeData = null)
        {
            var cardPath = Environment.ExternalStorageDirectory.ToString() + "/VelmeLia";
            if (!System.IO.Directory.Exists(cardPath))
            {
                System.IO.Directory.CreateDirectory(cardPath);
            }
            var stringPath = cardPath + $"/boleto{new Random().Next().ToString()}.pdf";

            // The delete matters because FileMode.OpenOrCreate does not truncate, so a shorter new
            // PDF would otherwise keep stale bytes at its end.
            if (IsFileExist(stringPath))
            {
                File.Delete(stringPath);
            }
            using var stream = new FileStream(stringPath, FileMode.OpenOrCreate);
            CreateReport(order, externalCardPath, stream, boleto, quantity, orderResumeData);
            return stringPath;
        }
        public string CreateNewAndroid(Pedidos order, string externalCardPath = null, Boleto boleto = null, int quantity = 1, OrderResumeData orderResumeData = null)
        {
            // On API 30 and above the file goes to the app cache, named with an order prefix and a
            // random int.
            var path = FileSystem.CacheDirectory + $"/order{new Random().Next()}.pdf";

            using Stream stream = new FileStream(path, FileMode.OpenOrCreate);

            CreateReport(order, externalCardPath, stream, boleto, quantity, orderResumeData);
            return path;
        }

        /// <summary>
        /// Unlike the slip report, the path is returned as written, with no rotated copy.
        /// </summary>
        public string Create(Pedidos order, string externalCardPath = null, Boleto boleto = null, int quantity = 1, OrderResumeData orderResumeData = null)
        {
            var stringPath = "";
            if ((int)Build.VERSION.SdkInt >= 30)
            {
                stringPath = CreateNewAndroid(order, externalCardPath, boleto, quantity, orderResumeData);
            }
            else
            {
                stringPath = CreateOldAndroid(order, externalCardPath, boleto, quantity, orderResumeData);
            }

            return (stringPath);
        }

        /// <summary>
        /// Builds a borderless cell holding a single chunk, bold when used for headers, with the
        /// same dark-gray fill-and-stroke look as TextWriter. A colSpan of 0 keeps the default span
        /// of 1.
        /// </summary>
        private PdfPCell AddCellData(string text, int colSpan = 0, float size = 16, bool isBold = false)
        {
            var cell = new PdfPCell();
            cell.Padding = 0.5F;
            if (colSpan > 0)
            {
                cell.Colspan = colSpan;
            }
            cell.VerticalAlignment = Element.ALIGN_MIDDLE;

            var font = new Font()
            {
                Size = size
            };
            if (isBold)
            {
                font.SetStyle(Font.BOLD);
            }
            var chunk = new Chunk(text, font);
            chunk.SetTextRenderMode(PdfContentByte.TEXT_RENDER_MODE_FILL_STROKE, 0.10f, Color.DarkGray);

            cell.AddElement(chunk);
            cell.Border = Rectangle.NO_BORDER;

            return cell;
        }

        public string Boleto(Pedidos order, string externalCardPath = null)
        {
            throw new NotImplementedException();
        }

        public string Boleto(Pedidos order, string externalCardPath = null, Boleto boleto = null)
        {
            throw new NotImplementedException();
        }

        public string Order(Pedidos order, string externalCardPath = null, int quantity = 1)
        {
            throw new NotImplementedException();
        }

        public string OrderResume(string externalCardPath = null, int quantity = 1)
        {
            throw new NotImplementedException();
        }

        public string OrderResume(OrderResumeData orderResumeData, string externalCardPath = null, int quantity = 1)
        {
            throw new NotImplementedException();
        }
    }
}
