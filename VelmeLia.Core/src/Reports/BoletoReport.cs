/*
 * Turns text and an optional logo file into byte arrays for an ESC/POS thermal printer, and
 * formats an order's discount and surcharge amounts for the printed slip. Print and PrintLine
 * normalize line breaks and encode the text in code page 850. GenerateThermalReport reads the logo
 * from the path given to the constructor and centers it, then feeds three lines. CalcDescAcres
 * uses ConvertPercToValue in the order-wide mode and sums per-item amounts otherwise.
 */
using VelmeLia.Core.Helpers;
using VelmeLia.Core.Services;
using VelmeLia.Database.Collections;
using System;
using System.Linq;
using System.Text;

namespace VelmeLia.Core.Reports
{
    public class BoletoReport : MobileReport, IThermalPrinterMobileReport
    {
        private string _image;

        public BoletoReport(string image)
        {
            _image = image;
        }

        public byte[] Print(string data)
        {
            // Remove as quebras de linhas que são incompativeis com a impressora POS TERMICA.

            data = data.Replace("\r\n", "\n");
            data = data.Replace("\r", "\n");

            // CodePage 850 – MS-DOS Latin-1

            return Encoding.GetEncoding(850).GetBytes(data);
        }

        public byte[] PrintLine(string line)
        {
            // A null line still emits one empty line. Other input has its own CR and LF stripped
            // and a single "\n" appended, so each call ends exactly one printed line.
            if (line is null) return Print("\n");

            return Print(line.Replace("\r", "").Replace("\n", "") + "\n");
        }

        public double ConvertPercToValue(TipoValor type, double value, double total)
        {
            // A percentage becomes an amount of the total, e.g. 10 on a total of 250 gives 25. Any
            // other type returns the value unchanged.
            if (type == TipoValor.Porcentagem)
                value = value * total / 100;
            return value;
        }

        public string CalcDescAcres(Pedidos pedido, string tipo = "acres")
        {
            // Order-wide mode gives one net figure: the surcharge amount minus the discount
            // amount, each converted against pedido.Total. For example, a 10% surcharge on 200
            // with a fixed discount of 5 gives 20 - 5 = 15, formatted with two decimals.
            if (AuthService.Empresa.IsAcreDescGeral)
            {
                var _desc = ConvertPercToValue(pedido.TipoDesconto, pedido.Desconto, pedido.Total);
                var acres = (ConvertPercToValue(pedido.TipoAcrescimo, pedido.Acrescimo, pedido.Total) - _desc).ToString("n2");
                return (tipo == "desc" ? "-" : "") + acres;
            }
            else
            {
                if (tipo == "desc")
                {
                    // Sums each item's discount as a percentage of its ValorTotal or as a fixed
                    // amount, right-aligned in 7 characters. For example, 10% of 50 plus a fixed 3
                    // gives 8, printed as "   8.00" in a culture using a dot.
                    return $"{pedido.Itens.Sum(item => (item.TipoDesconto == TipoValor.Porcentagem) ? (item.Desconto * item.ValorTotal) / 100 : item.Desconto),7:F}";
                }
                else
                {
                    return $"{pedido.Itens.Sum(item => (item.TipoAcrescimo == TipoValor.Porcentagem) ? (item.Acrescimo * item.ValorTotal) / 100 : item.Acrescimo),7:F}";
                }
            }
        }

        public byte[] GenerateLogo()
        {
            // No image path gives a null logo, and the report then prints no image.
            if (!string.IsNullOrEmpty(_image))
                return FileHelper.OpenFile(_image);

            return null;
        }

        public byte[] GenerateThermalReport()
        {
            var bb = new ESCPOS_NET.Utilities.ByteArrayBuilder();
            var emiter = new ESCPOS_NET.Emitters.EPSON();

            bb.Append(emiter.CenterAlign());
            // A null logo skips the image command, so only the alignment and line feeds are
            // emitted.
            var logo = GenerateLogo();
            if (logo != null)
                bb.Append(emiter.PrintImage(logo, true, true, 570, 0));
            bb.Append(emiter.FeedLines(3));

            return bb.ToArray();
        }
    }
}
