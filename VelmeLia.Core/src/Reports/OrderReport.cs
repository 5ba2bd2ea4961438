/*
 * Builds an ESC/POS byte stream for a thermal-printer order quote: a header with an optional logo,
 * company and seller data, a customer block, item lines, totals and a signature footer. Text goes
 * through PrintLine and Print, which normalise line breaks and encode as UTF-8 or code page 850
 * according to Config.IsSupportUtf8, and all bytes are joined in print order in one
 * ByteArrayBuilder. Company data comes from AuthService.Empresa, and its IsAcreDescGeral flag
 * decides whether surcharge and discount come from the order as a whole or are summed from the
 * items.
 */
using System;
using System.Linq;
using System.Text;
using ESCPOS_NET.Emitters;
using ESCPOS_NET.Utilities;
using VelmeLia.Core.Services;
using Newtonsoft.Json;
using VelmeLia.Core.Models;
using VelmeLia.Database.Collections;
using System.IO;
using VelmeLia.Core.Helpers;
using LiteDB;

namespace VelmeLia.Core.Reports
{
    public class OrderReport:MobileReport, IThermalPrinterMobileReport
    {
        private Pedidos _pedido;
        /// <summary>
        /// Folder searched for the logo file; it is null with the one-argument constructor, which
        /// makes GenerateLogo return null.
        /// </summary>
        private string _sdCardPath;
        public OrderReport(Pedidos pedido)
        {
            _pedido = pedido;
        }
        public OrderReport(Pedidos pedido, string sdCardPath)
        {
            _pedido = pedido;
            _sdCardPath = sdCardPath;
        }

        public byte[] Print(string data)
        {
            // CRLF is replaced before lone CR, so a\r\nb becomes a\nb and not a\n\nb.
            data = data.Replace("\r\n", "\n");
            data = data.Replace("\r", "\n");
            return Config.IsSupportUtf8 ? Encoding.UTF8.GetBytes(data) : Encoding.GetEncoding(850).GetBytes(data);
        }

        public byte[] PrintLine(string line)
        {
            // A null line prints as an empty line instead of throwing.
            if (line == null)
            {
                return this.Print("\n");
            }

            // Embedded breaks are stripped so the text stays one printed line with exactly one
            // trailing LF; a\nb prints as ab.
            line = line.Replace("\r", "");
            line = line.Replace("\n", "");
            return this.Print(line + "\n");
        }

        /// <summary>
        /// Returns null when the company has no logo name, no SD card path was given or the file is
        /// absent under it; the caller then skips the image.
        /// </summary>
        public byte[] GenerateLogo()
        {
            var logoFilename = AuthService.Empresa.Logotipo;
            if (!string.IsNullOrEmpty(logoFilename) && _sdCardPath != null)
            {
                var file = Path.Combine(_sdCardPath, logoFilename);

                if (File.Exists(file))
                {
                    return FileHelper.OpenFile(file);
                }
            }

            return null;
        }

        /// <summary>
        /// Example: Porcentagem with value 10 and total 250 gives 25; for any other type the value
        /// is returned unchanged.
        /// </summary>
        public double ConvertPercToValue(TipoValor type, double value, double total)
        {
            return type == TipoValor.Porcentagem ? (value * total) / 100 : value;
        }

        public string CalcDescAcres(Pedidos pedido, string tipo = "acres", double value = 0, TipoValor tipoDesc = TipoValor.Valor)
        {
            // In general mode the order-level value is used and tipo is ignored; the result is
            // formatted with n2 for the current culture.
            if (AuthService.Empresa.IsAcreDescGeral)
                return ConvertPercToValue(tipoDesc, value, pedido.Total).ToString("n2");

            // Any tipo other than desc takes the surcharge branch.
            if (tipo == "desc")
            {

                // Per-item mode: percentage items contribute Desconto percent of ValorTotal and
                // the others their fixed Desconto; for example, 10% on 50.00 plus a fixed 3 gives
                // 8.00, right-aligned in 8 characters.
                return $"{pedido.Itens.Sum(item => item.TipoDesconto == TipoValor.Porcentagem ? ((item.Desconto * item.ValorTotal) / 100) : item.Desconto),8:F}";
            }

            return $"{pedido.Itens.Sum(item => item.TipoAcrescimo == TipoValor.Porcentagem ? (item.Acrescimo * item.ValorTotal / 100) : item.Acrescimo),8:F}";
        }

        public byte[] GenerateThermalReport()
        {

            var traco = "";
            for (var i = 0; i < 48; i++)
                traco += "-";

            var logo = GenerateLogo();

            var bab = new ByteArrayBuilder();
            var cmd = new EPSON();

            bab.Append(cmd.CenterAlign());

            // The image is sent only when a non-empty logo file was read.
            if (logo != null && logo.Length > 0)
            {
                bab.Append(cmd.PrintImage(logo, true, true, 580));
            }

            bab.Append(cmd.SetStyles(PrintStyle.Bold));
            bab.Append(PrintLine("Orcamento"));
            bab.Append(cmd.SetStyles(PrintStyle.None));
            bab.Append(PrintLine("N° Pedido: " + _pedido.Id));
            bab.Append(PrintLine("Pedido criado em: " + _pedido.DataLancamento.ToString("dd/MM/yyyy")));
            bab.Append(cmd.LeftAlign());

            bab.Append(cmd.SetStyles(PrintStyle.None));
            bab.Append(cmd.LeftAlign());
            bab.Append(PrintLine("Razao Social: " + AuthService.Empresa.Nome));
            bab.Append(PrintLine("CNPJ: " + AuthService.Empresa.Cnpj + " - I.E: " + AuthService.Empresa.InscricaoEstadual));
            bab.Append(PrintLine(AuthService.Empresa.Endereco + ", " + AuthService.Empresa.Numero));
            bab.Append(PrintLine(AuthService.Empresa.Bairro + " - " + AuthService.Empresa.Cep));
            bab.Append(PrintLine("Telefone: " + AuthService.Empresa.Telefone));

            bab.Append(PrintLine("Vendedor: " + _pedido.Vendedor.Nome));
            bab.Append(PrintLine("Celular Vendedor: " + _pedido.Vendedor.Celular));

            bab.Append(cmd.LeftAlign());
            bab.Append(cmd.SetStyles(PrintStyle.None));
            // The 48-dash rule goes through the emitter's PrintLine directly; it is plain ASCII,
            // so the UTF-8 or 850 choice in Print makes no difference to it.
            bab.Append(cmd.PrintLine(traco));

            bab.Append(cmd.SetStyles(PrintStyle.Bold));
            bab.Append(PrintLine("Dados do Cliente"));
            bab.Append(cmd.SetStyles(PrintStyle.None));
            bab.Append(cmd.LeftAlign());
            bab.Append(PrintLine(_pedido.Cliente.Nome));
            bab.Append(PrintLine(_pedido.Cliente.Fantasia));
            bab.Append(PrintLine("CNPJ: " + _pedido.Cliente.Cnpj + " - I.E: " + _pedido.Cliente.Inscricao));
            bab.Append(PrintLine(_pedido.Cliente.Endereco + ", " + _pedido.Cliente.Numero + " - " + _pedido.Cliente.Bairro + " - " + _pedido.Cliente.Cep + " " + _pedido.Cliente.Cidade.Nome));
            bab.Append(PrintLine("Telefone: " + _pedido.Cliente.Telefone));
            bab.Append(cmd.LeftAlign());
            bab.Append(cmd.SetStyles(PrintStyle.None));
            bab.Append(cmd.PrintLine(traco));

            bab.Append(cmd.SetStyles(PrintStyle.Bold));
            bab.Append(PrintLine("PRODUTOS:"));
            bab.Append(PrintLine("Cod  Descricao        UN  Qtd    V.Unit  Total   "));
            bab.Append(cmd.SetStyles(PrintStyle.None));
            foreach (var item in _pedido.Itens)
            {
                // The code is left-aligned in 4 columns and the description is cut to its first 34
                // characters.
                bab.Append(PrintLine(string.Format("{0,-4} {1}", item.Produto.Id, item.Produto.Descricao.Length > 34 ? item.Produto.Descricao.Substring(0, 34) : item.Produto.Descricao)));
                // The second line indents 21 spaces and then lays out unit, quantity, unit price
                // and total for the same item.
                bab.Append(PrintLine(string.Format("                     {0,3}  {1,-6:F} {2,-8} {3,-8}", item.Produto.Unidade, item.Quantidade.ToString(), item.ValorUnitario.ToString("n2"), item.ValorTotal.ToString("n2"))));
            }

            bab.Append(cmd.SetStyles(PrintStyle.None));
            bab.Append(cmd.PrintLine(traco));

            // Summed from ValorOriginal times Quantidade rather than ValorTotal; for example, 2 ×
            // 10.00 and 1 × 5.00 give 25.00.
            bab.Append(PrintLine($"Valor Total dos Produtos:                {_pedido.Itens.Sum(item => item.ValorOriginal * item.Quantidade).ToString("n2"),5:F}"));
            // Computed in per-item mode; in general mode it is computed only when the order
            // surcharge is above zero, otherwise the literal 0,00 is printed.
            var acrescimoStr = (AuthService.Empresa.IsAcreDescGeral && _pedido.Acrescimo > 0 || !AuthService.Empresa.IsAcreDescGeral) ? CalcDescAcres(_pedido, "acres", _pedido.Acrescimo, _pedido.TipoAcrescimo) : "0,00";
            bab.Append(PrintLine("Acrescimo:                               " + acrescimoStr));
            var descontoStr = (AuthService.Empresa.IsAcreDescGeral && _pedido.Desconto > 0 || !AuthService.Empresa.IsAcreDescGeral) ? CalcDescAcres(_pedido, "desc", _pedido.Desconto, _pedido.TipoDesconto) : "0,00";
            bab.Append(PrintLine("Desconto:                                " + descontoStr));
            // The final value is the stored order Total, not recomputed from the lines above.
            bab.Append(PrintLine($"Valor Final:                             {_pedido.Total,6:F}"));

            bab.Append(PrintLine(""));

            bab.Append(cmd.FeedLines(2));
            bab.Append(cmd.CenterAlign());
            bab.Append(cmd.PrintLine(traco));
            bab.Append(cmd.PrintLine("Assinatura"));
            bab.Append(PrintLine(""));
            bab.Append(cmd.CenterAlign());
            bab.Append(cmd.PrintLine("Emitido por VelmeLia"));
            bab.Append(cmd.PrintLine("www.vendor-site.example"));
            bab.Append(cmd.FeedLines(3));
            return bab.ToArray();
        }
    }
}
