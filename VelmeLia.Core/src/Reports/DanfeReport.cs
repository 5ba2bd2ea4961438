/*
 * Turns a NotaFiscal into one raw ESC/POS byte array for a simplified DANFE receipt on a thermal
 * printer. GenerateThermalReport drives the work: it first asks GenerateLogo for optional logo
 * bytes, read from the SD card path given to the constructor, then appends emitter commands mixed
 * with text lines. The text lines go through PrintLine, which strips line breaks, and then Print,
 * which encodes them in code page 850. Alignment and style commands stay in effect on the printer
 * until replaced, which is why each section sets its style again before its text. The only state
 * is the note and path captured at construction.
 */
using ESCPOS_NET.Emitters;
using ESCPOS_NET.Utilities;
using VelmeLia.Core.Services;
using VelmeLia.Database.Collections;
using System;
using System.IO;
using System.Linq;
using System.Text;
using static ESCPOS_NET.Emitters.BaseCommandValues;

namespace VelmeLia.Core.Reports
{
    /// <summary>
    /// Classe do relatório de Danfe
    /// </summary>
    public class DanfeReport : MobileReport, IThermalPrinterMobileReport
    {
        /// <summary>
        /// Read by GenerateThermalReport on every call; the constructor stores it without any
        /// checks.
        /// </summary>
        private NotaFiscal _notaFiscal;
        /// <summary>
        /// Base folder that the company's logo file name is joined onto in GenerateLogo.
        /// </summary>
        private string _sdCardPath;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="notaFiscal">Objeto da nota fiscal para ser gerado no relatório</param>
        /// <param name="sdCardPath">Caminho do cartão de memória do aparelho</param>
        public DanfeReport(NotaFiscal notaFiscal, string sdCardPath)
        {
            _notaFiscal = notaFiscal;
            _sdCardPath = sdCardPath;
        }

        /// <summary>
        /// Carrega a imagem do logotipo da empresa para a impressora térmica.
        /// </summary>
        public byte[] GenerateLogo()
        {
            // The logo value is taken as a file name or relative path under the SD card folder, so
            // it comes from the company held by AuthService and not from the note.
            string logoEmpresa = AuthService.Empresa.Logotipo;

            // Verifica se a empresa possui um logo marca configurado
            if (!String.IsNullOrEmpty(logoEmpresa))
            {
                // Monta o caminho da do logomarca
                string pathLogo = Path.Combine(_sdCardPath, logoEmpresa);

                // Verifica se o arquivo com a logomarca existe no aparelho
                if (File.Exists(pathLogo))
                {
                    // Returns the file's bytes. Every other path yields null, and the caller
                    // checks for both null and an empty array.
                    return Helpers.FileHelper.OpenFile(pathLogo);
                }
            }

            // Reached when the company has no logo set or the file is missing from the device, so
            // the receipt simply prints without an image.
            return null;
        }

        /// <summary>
        /// Gera a Nota Fiscal em formato de relatório para impressora térmica
        /// </summary>
        /// <returns>Array de bytes para imprimir no formato RAW na impressora</returns>
        public byte[] GenerateThermalReport()
        {
            string separador = "";

            // Builds a run of 48 dashes that divides the sections. 48 is also the width the
            // fixed-column total lines below are laid out to fill.
            for (int i = 0; i < 48; i++)
            {
                separador += "-";
            }

            // The logo is fetched before anything else is appended so that, when present, it
            // prints first, under the center alignment set just after.
            byte[] picture = GenerateLogo();

            ByteArrayBuilder byteArray = new ByteArrayBuilder();
            EPSON epson = new EPSON();

            byteArray.Append(epson.CenterAlign());

            if (picture != null && picture.Length > 0)
            {
                byteArray.Append(epson.PrintImage(picture, true, true, 580, 1));
            }

            byteArray.Append(epson.SetStyles(PrintStyle.Bold));
            byteArray.Append(PrintLine("DANFE SIMPLIFICADO"));

            // Style is reset to none before the subtitle. Center alignment is sent again so the
            // subtitle keeps the title's layout.
            byteArray.Append(epson.SetStyles(PrintStyle.None));
            byteArray.Append(epson.CenterAlign());
            byteArray.Append(PrintLine("Documento Auxiliar da Nota Fiscal Eletronica"));

            // Left alignment from here on for the body sections.
            byteArray.Append(epson.LeftAlign());
            byteArray.Append(epson.SetStyles(PrintStyle.None));
            byteArray.Append(epson.PrintLine(separador));

            byteArray.Append(PrintLine("Tipo Op: " + _notaFiscal.TipoOp));
            byteArray.Append(PrintLine("Numero: " + _notaFiscal.Numero + " - Serie: " + _notaFiscal.Serie));
            byteArray.Append(PrintLine("Emissao: " + _notaFiscal.Emissao.ToString("dd/MM/yyyy")));

            byteArray.Append(epson.SetStyles(PrintStyle.None));
            byteArray.Append(epson.PrintLine(separador));

            // The bar width setting is written as raw bytes rather than through an emitter method.
            // It must come before PrintBarcode to affect it.
            byteArray.Append(new byte[] { Cmd.GS, Barcodes.SetBarWidth, 0x01 });
            byteArray.Append(epson.SetBarcodeHeightInDots(70));
            // The human-readable label under the barcode is turned off because the access key is
            // printed as text in the next section.
            byteArray.Append(epson.SetBarLabelPosition(BarLabelPrintPosition.None));
            // The access key string is printed as a CODE128 barcode using code set B.
            byteArray.Append(epson.PrintBarcode(BarcodeType.CODE128, _notaFiscal.Chave, BarcodeCode.CODE_B));

            byteArray.Append(epson.SetStyles(PrintStyle.None));
            byteArray.Append(epson.PrintLine(separador));

            byteArray.Append(epson.SetStyles(PrintStyle.Bold));
            byteArray.Append(PrintLine("CHAVE DE ACESSO:"));

            // A style-mode byte is written directly for the key text. The SetStyles(None) call
            // after the key replaces it.
            byteArray.Append(new byte[] { Cmd.ESC, Chars.StyleMode, 0x02 });
            byteArray.Append(PrintLine(_notaFiscal.Chave));

            byteArray.Append(epson.SetStyles(PrintStyle.None));
            byteArray.Append(epson.PrintLine(separador));

            byteArray.Append(epson.SetStyles(PrintStyle.Bold));
            byteArray.Append(PrintLine("PROTOCOLO DE AUTORIZACAO DE USO:"));

            byteArray.Append(epson.SetStyles(PrintStyle.None));
            // Protocol and authorization date are joined with a single space. The date uses its
            // own default ToString, unlike the dd/MM/yyyy emission date above.
            byteArray.Append(PrintLine(String.Format("{0} {1}", _notaFiscal.Protocolo, _notaFiscal.DataAutorizacao)));

            byteArray.Append(epson.SetStyles(PrintStyle.None));
            byteArray.Append(epson.PrintLine(separador));

            byteArray.Append(epson.SetStyles(PrintStyle.Bold));
            byteArray.Append(PrintLine("NATUREZA DA OPERACAO:"));

            byteArray.Append(epson.SetStyles(PrintStyle.None));
            byteArray.Append(PrintLine(_notaFiscal.NaturezaOp));

            byteArray.Append(epson.SetStyles(PrintStyle.None));
            byteArray.Append(epson.PrintLine(separador));

            byteArray.Append(epson.SetStyles(PrintStyle.Bold));
            byteArray.Append(PrintLine("EMITENTE:"));

            byteArray.Append(epson.SetStyles(PrintStyle.None));
            byteArray.Append(epson.LeftAlign());
            byteArray.Append(PrintLine(_notaFiscal.Emitente.Nome));
            byteArray.Append(PrintLine("CNPJ: " + _notaFiscal.Emitente.Cnpj + " - I.E: " + _notaFiscal.Emitente.Ie));
            // The whole address is put on one line. PrintLine does not wrap, so any long address
            // is left to the printer's own handling.
            byteArray.Append(PrintLine(_notaFiscal.Emitente.Endereco + ", " + _notaFiscal.Emitente.Numero + " - " + _notaFiscal.Emitente.Bairro + " - " + _notaFiscal.Emitente.Cep + " " + _notaFiscal.Emitente.Cidade + " - " + _notaFiscal.Emitente.Estado));

            byteArray.Append(epson.LeftAlign());
            byteArray.Append(epson.SetStyles(PrintStyle.None));
            byteArray.Append(epson.PrintLine(separador));

            byteArray.Append(epson.SetStyles(PrintStyle.Bold));
            byteArray.Append(PrintLine("DESTINATARIO/REMETENTE:"));

            byteArray.Append(epson.SetStyles(PrintStyle.None));
            byteArray.Append(epson.LeftAlign());
            byteArray.Append(PrintLine(_notaFiscal.Remetente.Nome));
            byteArray.Append(PrintLine(_notaFiscal.Remetente.Fantasia));
            byteArray.Append(PrintLine("CNPJ: " + _notaFiscal.Remetente.Cnpj + " - I.E: " + _notaFiscal.Remetente.Ie));
            byteArray.Append(PrintLine(_notaFiscal.Remetente.Endereco + ", " + _notaFiscal.Remetente.Numero + " - " + _notaFiscal.Remetente.Bairro + " - " + _notaFiscal.Remetente.Cep + " " + _notaFiscal.Remetente.Cidade + " - " + _notaFiscal.Remetente.Estado));

            byteArray.Append(epson.LeftAlign());
            byteArray.Append(epson.SetStyles(PrintStyle.None));
            byteArray.Append(epson.PrintLine(separador));

            byteArray.Append(epson.SetStyles(PrintStyle.Bold));
            byteArray.Append(PrintLine("PRODUTOS/SERVICOS:"));

            // Header row for the item columns, printed bold. The style reset after it applies to
            // every item line.
            byteArray.Append(PrintLine(String.Format("Cod  Descricao        UN  Qtd    V.Unit  Total   ")));

            byteArray.Append(epson.SetStyles(PrintStyle.None));

            // Lista de produtos
            foreach (NotaFiscalItem item in _notaFiscal.Itens)
            {
                // Code is left-aligned in at least 4 characters and is never cut. The description
                // is cut to 34 characters, so a 40-character description prints only its first 34.
                byteArray.Append(PrintLine(String.Format("{0,-4} {1}", item.Codigo, item.Descricao.Length > 34 ? item.Descricao.Substring(0, 34) : item.Descricao)));
                // Second item line, indented 21 spaces. Unit is right-aligned in 3 characters.
                // Quantity, unit price and total are left-aligned in 6, 7 and 7 characters, using
                // fixed-point with the current culture's default decimals.
                byteArray.Append(PrintLine(String.Format("                     {0,3}  {1,-6:F} {2,-7:F} {3,-7:F}", item.Unidade, item.Quantidade, item.ValorUnitario, item.Total)));
            }


            byteArray.Append(epson.SetStyles(PrintStyle.None));
            byteArray.Append(epson.PrintLine(separador));

            // Each total line pads its label and right-aligns the value in at least 7 characters,
            // e.g. 12.5 shows as "  12.50" with two decimals. A longer value pushes past the
            // 48-column layout.
            byteArray.Append(PrintLine(String.Format("Valor Total dos Produtos:                {0,7:F}", _notaFiscal.Total)));
            byteArray.Append(PrintLine(String.Format("Valor do PIS:                            {0,7:F}", _notaFiscal.Pis)));
            byteArray.Append(PrintLine(String.Format("Valor do COFINS:                         {0,7:F}", _notaFiscal.Confis)));
            byteArray.Append(PrintLine(String.Format("Valor do ICMS:                           {0,7:F}", _notaFiscal.Icms)));
            byteArray.Append(PrintLine(String.Format("Valor do ICMS ST:                        {0,7:F}", _notaFiscal.IcmsSt)));

            byteArray.Append(epson.SetStyles(PrintStyle.Bold));
            // Only the grand total is bold; style is reset right after.
            byteArray.Append(PrintLine(String.Format("VALOR TOTAL DA NOTA:                     {0,7:F}", _notaFiscal.TotalNf)));

            byteArray.Append(epson.SetStyles(PrintStyle.None));
            byteArray.Append(epson.PrintLine(separador));

            // These lines use the emitter's PrintLine and not this class's, so the line-break
            // stripping, null handling and code page 850 encoding below are not applied to them.
            byteArray.Append(epson.PrintLine("Dados Adicionais"));
            byteArray.Append(epson.PrintLine(_notaFiscal.Observacao));

            byteArray.Append(epson.SetStyles(PrintStyle.None));
            byteArray.Append(epson.PrintLine(separador));

            byteArray.Append(epson.PrintLine("Reservado Fisco"));
            byteArray.Append(epson.PrintLine(_notaFiscal.ObservacaoFisco));

            byteArray.Append(epson.SetStyles(PrintStyle.None));
            byteArray.Append(epson.PrintLine(separador));

            byteArray.Append(epson.CenterAlign());
            byteArray.Append(epson.PrintLine("Emitido por VelmeLia"));
            byteArray.Append(epson.PrintLine("www.fornecedor.example"));
            // Feeds three blank lines after the footer text.
            byteArray.Append(epson.FeedLines(3));

            return byteArray.ToArray();
        }

        /// <summary>
        /// Formata a string a ser enviado para o formato de bytes que o equipamento esta pedindo
        /// </summary>
        /// <param name="data">String com a linha do contéudo para imprimir</param>
        public byte[] Print(string data)
        {
            // Substitui a quebra de linha no formato windows
            data = data.Replace("\r\n", "\n");

            // Substitui a quebra de linha no formato mac
            data = data.Replace("\r", "\n");

            // Página de código 850
            return Encoding.GetEncoding(850).GetBytes(data);
        }

        /// <summary>
        /// Formata a string a ser enviado para o formato de bytes que o equipamento esta pedindo
        /// </summary>
        /// <param name="line">String com a linha a ser impressa na impressora térmica</param>
        public byte[] PrintLine(string line)
        {
            // A null value still produces a blank line, so a missing optional field such as the
            // trade name keeps the layout one line per field.
            if (line == null)
            {
                return Print("\n");
            }

            // Embedded CR and LF are removed before one "\n" is added, so each call prints exactly
            // one line; e.g. "A\r\nB" becomes "AB\n". Print then encodes the result in code page
            // 850.
            return Print(line.Replace("\r", "").Replace("\n", "") + "\n");
        }

    }
}
