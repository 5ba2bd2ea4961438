// Stand-in for ESCPOS_NET (not served here): the emitter members the reports call, writing the
// ESC/POS bytes an Epson-compatible thermal printer reads.
using System;
using System.Collections.Generic;
using System.Text;
using SkiaSharp;

namespace ESCPOS_NET.Utilities
{
    public class ByteArrayBuilder
    {
        private readonly List<byte> _bytes = new List<byte>();

        public ByteArrayBuilder Append(IEnumerable<byte> bytes)
        {
            _bytes.AddRange(bytes);
            return this;
        }

        public byte[] ToArray() => _bytes.ToArray();
    }
}

namespace ESCPOS_NET.Emitters
{
    [Flags]
    public enum PrintStyle
    {
        None = 0,
        FontB = 1,
        Proportional = 2,
        Condensed = 4,
        Bold = 8,
        DoubleHeight = 16,
        DoubleWidth = 32,
        Italic = 64,
        Underline = 128
    }

    public enum BarLabelPrintPosition
    {
        None = 0,
        Above = 1,
        Below = 2,
        Both = 3
    }

    public enum BarcodeType
    {
        /// <summary>
        /// Only Code 128 is defined in this stub, while the ESCPOS_NET library's BarcodeType also
        /// lists the other ESC/POS symbologies, such as UPC and EAN codes.
        /// </summary>
        CODE128 = 0x49
    }

    public enum BarcodeCode
    {
        CODE_A = 0x41,
        CODE_B = 0x42,
        CODE_C = 0x43
    }

    public static class BaseCommandValues
    {
        public static class Cmd
        {
            public static readonly byte ESC = 0x1B;
            public static readonly byte GS = 0x1D;
            public static readonly byte LF = 0x0A;
        }

        public static class Chars
        {
            public static readonly byte StyleMode = 0x21;
        }

        public static class Barcodes
        {
            public static readonly byte SetBarWidth = 0x77;
        }
    }

    public class EPSON
    {
        private const byte ESC = 0x1B;
        private const byte GS = 0x1D;

        public byte[] CenterAlign() => new byte[] { ESC, 0x61, 1 };

        public byte[] LeftAlign() => new byte[] { ESC, 0x61, 0 };

        public byte[] SetStyles(PrintStyle style) => new byte[] { ESC, 0x21, (byte)style };

        public byte[] PrintLine(string line) => Encoding.Latin1.GetBytes((line ?? "") + "\n");

        public byte[] FeedLines(int lines) => new byte[] { ESC, 0x64, (byte)lines };

        public byte[] SetBarcodeHeightInDots(int height) => new byte[] { GS, 0x68, (byte)height };

        public byte[] SetBarLabelPosition(BarLabelPrintPosition position) => new byte[] { GS, 0x48, (byte)position };

        /// <summary>
        /// GS k with a length byte; CODE128 data starts with the code set selector "{B".
        /// </summary>
        public byte[] PrintBarcode(BarcodeType type, string barcode, BarcodeCode code = BarcodeCode.CODE_B)
        {
            var data = Encoding.ASCII.GetBytes("{" + (char)code + barcode);
            var bytes = new List<byte> { GS, 0x6B, (byte)type, (byte)data.Length };
            bytes.AddRange(data);
            return bytes.ToArray();
        }

        /// <summary>
        /// Decodes the image, scales it down to maxWidth dots (-1 keeps it), turns it into one bit
        /// per dot (dark is printed) and sends it as a raster image: GS v 0 when legacy, else a
        /// GS ( L graphics store and print with the given colour. Without hiDPI the image is sent at
        /// half size and printed at double density.
        /// </summary>
        public byte[] PrintImage(byte[] image, bool isHiDPI, bool isLegacy = false, int maxWidth = -1, int color = 1)
        {
            using var bitmap = SKBitmap.Decode(image) ?? throw new ArgumentException("Imagem inválida", nameof(image));
            var scale = maxWidth > 0 && bitmap.Width > maxWidth ? (float)maxWidth / bitmap.Width : 1f;
            if (!isHiDPI)
            {
                scale /= 2;
            }

            var width = Math.Max(1, (int)(bitmap.Width * scale));
            var height = Math.Max(1, (int)(bitmap.Height * scale));
            using var scaled = bitmap.Resize(new SKImageInfo(width, height), new SKSamplingOptions(SKFilterMode.Linear));
            var rowBytes = (width + 7) / 8;
            var raster = new byte[rowBytes * height];
            for (var y = 0; y < height; y++)
            {
                for (var x = 0; x < width; x++)
                {
                    var p = scaled.GetPixel(x, y);
                    var alpha = p.Alpha / 255.0;
                    var light = (0.299 * p.Red + 0.587 * p.Green + 0.114 * p.Blue) * alpha + 255 * (1 - alpha);
                    if (light < 128)
                    {
                        raster[y * rowBytes + x / 8] |= (byte)(0x80 >> (x % 8));
                    }
                }
            }

            var density = (byte)(isHiDPI ? 0 : 3);
            var bytes = new List<byte>();
            if (isLegacy)
            {
                bytes.AddRange(new byte[] { GS, 0x76, 0x30, density, (byte)rowBytes, (byte)(rowBytes >> 8), (byte)height, (byte)(height >> 8) });
                bytes.AddRange(raster);
            }
            else
            {
                var dots = (byte)(isHiDPI ? 1 : 2);
                var size = raster.Length + 10;
                bytes.AddRange(new byte[] { GS, 0x28, 0x4C, (byte)size, (byte)(size >> 8), 0x30, 0x70, 0x30, dots, dots, (byte)(0x30 + Math.Max(1, color)),
                    (byte)width, (byte)(width >> 8), (byte)height, (byte)(height >> 8) });
                bytes.AddRange(raster);
                bytes.AddRange(new byte[] { GS, 0x28, 0x4C, 2, 0, 0x30, 0x32 });
            }

            return bytes.ToArray();
        }
    }
}
