/*
 * Builds a bank payment document as a PDF for an order. Create picks the app cache (API 30 and
 * above) or a VelmeLia folder under external storage (below API 30). The matching Create*Android
 * method opens a FileStream there and passes it to CreateReport. CreateReport fills one 8-column
 * iTextSharp table on a wide page through the AddCellData, AddRow and AddBarcode helpers, then
 * closes the document, writer and stream. RotatePDF then writes a copy whose first page is turned
 * 90 degrees, and that copy's path is returned. Company fields come from the static
 * AuthService.Empresa, payer and bank from the Pedidos argument, and the slip values from the
 * Boleto argument.
 */
using System;
using System.IO;
using Android.Content;
using Android.OS;
using Android.Provider;
using Android.Widget;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Plugin.CurrentActivity;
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
using Rectangle = iTextSharp.text.Rectangle;

namespace VelmeLia.Droid.Reports
{
   public class BoletoReport: IReportGeneration
    {
        /// <summary>
        /// Path.Combine returns its second argument unchanged when that argument is already rooted,
        /// so an absolute path like the one CreateOldAndroid builds is tested as given rather than
        /// under the storage root.
        /// </summary>
        private bool IsFileExist(string filename)
        {
            var cardPath = Environment.ExternalStorageDirectory.ToString();

            return File.Exists(Path.Combine(cardPath, filename));
        }
        /// <summary>
        /// Returns null when the company has no logo name or the file is missing from
        /// externalCardPath; otherwise loads the image from that folder.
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

        public void CreateReport(Pedidos order, string externalCardPath, Stream stream, Boleto boleto)
        {
            // The page is 1254 points wide and 440 tall with 1-point margins. RotatePDF later
            // marks this landscape layout to be shown turned by 90 degrees.
            var document = new Document(new RectangleReadOnly(1254, 440), 1, 1, 1, 1);

            // The writer is created before Open and kept, because AddBarcode draws the barcode
            // image through its DirectContent.
            var writer = PdfWriter.GetInstance(document, stream);

            document.Open();
            
            var table = new PdfPTable(8);

            table.WidthPercentage = 100;

            table.AddCell(AddCellData("", order.Banco.Nome, 0, 13));
            table.AddCell(AddCellData("", boleto.NumeroBanco.ToString(), 0, 13));

            // Right-aligned, in a 22-point font.
            var cell = AddRow(boleto.LinhaDigitavel, 6, 0, Element.ALIGN_RIGHT, 22);
            table.AddCell(cell);

            table.AddCell(AddCellData("Local Pagamento", boleto.LocalCob, 2, 13));
            // An empty span-4 cell fills the gap between the payment place and the due date.
            table.AddCell(AddCellData("", "", 4, 13));
            table.AddCell(AddCellData("VENCIMENTO", boleto.Vencimento.ToString("dd/MM/yyyy"), 2, 13));

            // The beneficiary box joins the company name and CNPJ, breaks the line, then lists the
            // address fields separated by spaces.
            table.AddCell(AddCellData("Beneficiário", $"{AuthService.Empresa.Nome}" +
                $" CNPJ: {AuthService.Empresa.Cnpj} \n " +
                $"{AuthService.Empresa.Logradouro} {AuthService.Empresa.Endereco} {AuthService.Empresa.Bairro} {AuthService.Empresa.Cep} - {AuthService.Empresa.Cidade}", 6, 13));
            table.AddCell(AddCellData("Agencia/Codigo Cedente", boleto.AgenciaBeneficiario, 2, 13));

            // The document and processing dates are both the moment the PDF is generated, not
            // values stored on the order or slip.
            table.AddCell(AddCellData("Data do Documento", DateTime.Now.ToString("dd/MM/yyyy"), 0, 13));
            table.AddCell(AddCellData("N do Documento", boleto.NumeroTitulo, 0, 13));
            table.AddCell(AddCellData("Especie Doc", "OU", 0, 13));
            table.AddCell(AddCellData("Aceito", "NAO", 0, 13));
            table.AddCell(AddCellData("Data do processamento", DateTime.Now.ToString("dd/MM/yyyy"), 2, 13));
            table.AddCell(AddCellData("Cart./ Nosso numero", boleto.NossoNumero, 2, 13));

            table.AddCell(AddCellData("Uso do Banco", boleto.AgenciaBeneficiario, 0, 13));
            table.AddCell(AddCellData("CIP", "000", 0, 13));
            table.AddCell(AddCellData("Carteira", "1", 0, 13));
            table.AddCell(AddCellData("Especie moeda", "R$", 0, 13));
            table.AddCell(AddCellData("Quantidade", "", 0, 13));
            table.AddCell(AddCellData("Valor", boleto.ValorCobrado.ToString(), 0, 13));
            table.AddCell(AddCellData("(=) Valor do documento", boleto.ValorDoc.ToString(), 2, 13));
            // Four text lines from the slip span 6 columns. The nested deduction table added
            // further down fills the remaining 2 columns of this row.
            table.AddCell(AddRow($"{boleto.FraseJuros}\n{boleto.FraseMulta}\n{boleto.Frase3}\n{boleto.Frase4}", 6, 0, 0, 15.5f));

            // This single-column table stacks five deduction and total labels inside one 2-column
            // cell of the main table.
            var tableRight = new PdfPTable(1);

            tableRight.DefaultCell.BorderColorRight = Color.White;
            tableRight.DefaultCell.BorderColorLeft = Color.White;
            tableRight.DefaultCell.Padding = 0F;
            // Each label cell sets BorderWidth to 0 itself, so the five labels show as one box
            // without lines between them.
            var cellAbatimento = AddCellData("", "(-) Desc. Abatimento", 0, 13);
            cellAbatimento.BorderWidth = 0;
            var cellOutrasDeducoes = AddCellData("", "(-) Outras Deducoes", 0, 13);
            cellOutrasDeducoes.BorderWidth = 0;
            var cellMoraMulta = AddCellData("", "(+) Mora/Multa", 0, 13);
            cellMoraMulta.BorderWidth = 0;
            var cellOutrosAcrescimos = AddCellData("", "(+) Outros Acrescimos", 0, 13);
            cellOutrosAcrescimos.BorderWidth = 0;
            var cellValorCobrado = AddCellData("", "(=) Valor Cobrado", 0, 13);
            cellValorCobrado.BorderWidth = 0;

            tableRight.AddCell(cellAbatimento);
            tableRight.AddCell(cellOutrasDeducoes);
            tableRight.AddCell(cellMoraMulta);
            tableRight.AddCell(cellOutrosAcrescimos);
            tableRight.AddCell(cellValorCobrado);

            table.AddCell(AddCellData(tableRight, 2));
            // The payer box spans all 8 columns: name, a line break, then street, number, postal
            // code, district and city.
            table.AddCell(AddCellData("Pagador", $"{order.Cliente.Nome} \n " +
                $"{order.Cliente.Endereco} {order.Cliente.Numero} - {order.Cliente.Cep} - {order.Cliente.Bairro} - {order.Cliente.NomeCidade}", 8, 13));

            // The barcode spans the full width without a border, and its 4-point top padding
            // separates it from the payer box.
            var cellBarcode = AddBarcode(writer, boleto.CodigoBarras, 8);
            cellBarcode.Border = 0;
            cellBarcode.PaddingTop = 4;
            table.AddCell(cellBarcode);
            
            // Closing the stream here means that when Create*Android returns, the file is complete
            // and released, so RotatePDF can open it with PdfReader.
            document.Add(table);

            document.Close();
            writer.Close();
            stream.Close();
            
        }

        /// <summary>
        /// Path for Android below API 30: writes straight under the external storage root in a
        /// VelmeLia folder.
        /// </summary>
        public string CreateOldAndroid(Pedidos order, string externalCardPath = null, Boleto boleto = null)
        {
            // The folder is created on first use. The file name adds a random non-negative int,
            // for example /VelmeLia/boleto123456.pdf.
            var cardPath = Environment.ExternalStorageDirectory.ToString() + "/VelmeLia";
            if (!System.IO.Directory.Exists(cardPath))
            {
                System.IO.Directory.CreateDirectory(cardPath);
            }
            var stringPath = cardPath + $"/boleto{new Random().Next().ToString()}.pdf";

            // The delete matters because FileMode.OpenOrCreate does not truncate: writing a
            // shorter PDF over an existing file would leave old bytes after the new end.
            if (IsFileExist(stringPath))
            {
                File.Delete(stringPath);
            }
            using var stream = new FileStream(stringPath, FileMode.OpenOrCreate);
            CreateReport(order, externalCardPath, stream, boleto);
            return stringPath;
        }
        /// <summary>
        /// Writes a rotated copy next to the input. The output name is the input path plus a random
        /// number and .pdf, so cache/boleto42.pdf becomes cache/boleto42.pdf987.pdf. Only page 1
        /// gets its Rotate entry set to 90, which viewers apply when showing it; the drawn content
        /// is unchanged.
        /// </summary>
        public string RotatePDF(string path)
        {
            string outputFile = path + $"{new Random().Next().ToString()}.pdf";
            // The input must already be closed by CreateReport, or opening it here can fail on a
            // locked file.
            var reader = new PdfReader(path);
            var page1 = reader.GetPageN(1);
            page1.Put(PdfName.Rotate, new PdfNumber(90));

            var fs = new FileStream(outputFile, FileMode.Create, FileAccess.Write, FileShare.None);
            PdfStamper stamper = new PdfStamper(reader, fs);
            // Closing the stamper does not close the output stream, which would keep the file
            // locked. The input file is left in place.
            stamper.Close();
            fs.Close();
            // The reader is closed last, after the stamper has finished copying pages from it.
            reader.Close();

            return outputFile;
        }
        /// <summary>
        /// Path for API 30 and above: like the order and summary reports, the file goes to the app
        /// cache, so RotatePDF gets a file path it can read and write beside.
        /// </summary>
        public string CreateNewAndroid(Pedidos order, string externalCardPath = null, Boleto boleto = null)
        {
            // Each call uses a new random name under the app cache, so earlier slips are not
            // overwritten.
            var path = FileSystem.CacheDirectory + $"/boleto{new Random().Next()}.pdf";
            using Stream stream = new FileStream(path, FileMode.OpenOrCreate);

            CreateReport(order, externalCardPath, stream, boleto);
            return path;
        }

        /// <summary>
        /// The result is the path of the rotated copy; the unrotated file from the Create*Android
        /// step stays on disk. For this report, quantity and orderResumeData are not passed on.
        /// </summary>
        public string Create(Pedidos order, string externalCardPath = null, Boleto boleto = null, int quantity = 1, OrderResumeData orderResumeData = null)
        {
            var stringPath = "";
            if ((int)Build.VERSION.SdkInt >= 30)
            {
                stringPath = CreateNewAndroid(order, externalCardPath, boleto);
            }
            else
            {
                stringPath = CreateOldAndroid(order, externalCardPath, boleto);
            }

            return RotatePDF(stringPath);
        }

        private PdfPCell AddHeader(string header, int colSpan = 0)
        {
            var cell = new PdfPCell();
            var newFont = new Font { Size = 8 };
            newFont.SetStyle(Font.BOLD);
            if (colSpan > 0)
            {
                cell.Colspan = colSpan;
            }
            cell.AddElement(new Phrase(header, newFont));
            return cell;
        }
        /// <summary>
        /// textAlign takes iText Element alignment constants, where 0 is left.
        /// </summary>
        private PdfPCell AddRow(string text, int colSpan = 0, int width = 0, int textAlign = 0, float size = 15.5f)
        {
            var cell = new PdfPCell();
            cell.HorizontalAlignment = textAlign;
            var newFont = new Font { Size = size };
            if (colSpan > 0)
            {
                cell.Colspan = colSpan;
            }
            var textPhrase = new Phrase(text, newFont);
           
            cell.AddElement(textPhrase);
            return cell;
        }
        /// <summary>
        /// Stacks two phrases in one cell: the label upper-cased in 11 points, then the value at
        /// the given size. An empty label still adds an empty first line. A null label throws on
        /// ToUpper.
        /// </summary>
        private PdfPCell AddCellData(string label, string text, int colSpan = 0, float size = 13)
        {
            var cell = new PdfPCell();
            cell.Padding = 0.5F;
            if (colSpan > 0)
            {
                cell.Colspan = colSpan;
            }
            cell.VerticalAlignment = Element.ALIGN_MIDDLE;
            cell.AddElement(new Phrase(label.ToUpper(), new Font { Size = 11 }));

            cell.AddElement(new Phrase(text, new Font { Size = size }));
            return cell;
        }

        /// <summary>
        /// Wraps a nested table in a cell with 1-point padding, so it can take colSpan columns of
        /// the outer table.
        /// </summary>
        private PdfPCell AddCellData(PdfPTable table, int colSpan = 0)
        {
            var cell = new PdfPCell();
            if (colSpan > 0)
            {
                cell.Colspan = colSpan;
            }
            cell.Padding = 1F;
            cell.AddElement(table);

            return cell;
        }


        /// <summary>
        /// Builds an Interleaved 2 of 5 barcode image. With Font null, no human-readable digits are
        /// printed under the bars. X of 2 is the narrow bar width and BarHeight 60 the bar height,
        /// both in points.
        /// </summary>
        private PdfPCell AddBarcode(PdfWriter writer, string code, int colSpan = 0)
        {
            var barcode = new BarcodeInter25();
            barcode.Font = null;
            barcode.Baseline = -1;
            barcode.Code = code;
            barcode.X = 2;
            barcode.BarHeight = 60;

            var barcodeImage = new PdfPCell(barcode.CreateImageWithBarcode(writer.DirectContent, Color.Black, Color.Gray));
            
            if (colSpan > 0)
            {
                barcodeImage.Colspan = colSpan; 
            }
            barcodeImage.Padding = 3;
            return barcodeImage;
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

        public string OrderResume(OrderResumeData orderResumeData, string externalCardPath = null, int quantity = 1)
        {
            throw new NotImplementedException();
        }
    }
}
