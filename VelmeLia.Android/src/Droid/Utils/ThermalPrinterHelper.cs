/*
 * Title returns a 22-point bold paragraph that always reads "Orçamento", matching the heading
 * built in OrderReport.
 */
using iTextSharp.text;
using VelmeLia.Core.Services;
using VelmeLia.Database.Collections;
using Font = iTextSharp.text.Font;

namespace VelmeLia.Droid.Utils
{
    public class ThermalPrinterHelper
    {
        public static IElement Title(string title)
        {
           
            var font = new Font()
            {         
                Size = 22
            };
            font.SetStyle(Font.BOLD);

            return new Paragraph($"Orçamento", font);
        }
    }
}
