using iTextSharp.text;
using iTextSharp.text.pdf;
using VelmeLia.Core.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using VelmeLia.Core.Helpers;

namespace VelmeLia.Core.Reports
{
    /// <summary>
    /// Base for PDF reports; Stream must be filled before Save or ToImage are used.
    /// Lays the content out in a very tall column only to measure it, then writes a PDF page
    /// exactly that tall.
    /// </summary>
    public abstract class PDFReport : IPDFReport
    {
        protected readonly float Width;

        /// <summary>
        /// Memory stream, contains the document generated
        /// </summary>
        public MemoryStream Stream { get; set; }

        protected PDFReport(float width)
        {
            Width = width;
        }

        /// <summary>
        /// El método a sobrescribir, este siempre debe de regresar una lista
        /// de elementos IText.
        /// </summary>
        /// <param name="document"><see cref="ColumnText"/></param>
        /// <returns>A list of IText elements to inject into the document</returns>
        protected virtual List<IElement> OnGenerate(ColumnText document) => null;

        /// <summary>
        /// Save the PDF document generated to a file specified
        /// </summary>
        /// <param name="path">The Path to save the file</param>
        public void Save(string path)
        {
            // Create truncates an existing file, so a shorter report leaves none of its old bytes.
            using (var fs = new FileStream(path, FileMode.Create))
            {
                Stream.WriteTo(fs);
            }
        }

        public void Generate(int quantity = 1)
        {
            // Height of the measuring column. Content taller than this does not fit in the
            // measurement pass.
            float MaxHeight = 100000;

            var document = new ColumnText(null);
            document.SetSimpleColumn(Width, MaxHeight, 0, 0);

            // Add the document and get the Y line of each printed thing in the document
            var elements = OnGenerate(document);
            // Simulate mode lays out without writing anything and only moves YLine down past the
            // content.
            document.Go(true);

            float yValue = document.YLine;


            // Generate the document with the elements
            var doc = new Document(new Rectangle(Width, (MaxHeight - yValue) * quantity), 1f, 1f, 1f, 1f);

            var stream = new MemoryStream();

            var writer = PdfWriter.GetInstance(doc, stream);
            doc.Open();

            // The same element list is added once per copy, and the page is sized to hold all
            // copies.
            for (int i = 0; i < quantity; i++)
            {
                foreach (var element in elements)
                    doc.Add(element);
            }

            doc.Close();
            writer.Close();

            // Stays null until a generation finishes, and ToImage throws until then.
            Stream = stream;
        }

        public string ToImage()
        {
            // Converting before a stream exists throws instead of passing null on.
            if (Stream == null)
            {
                throw new Exception("Report not generated");
            }

            return PDFHelper.ConvertToImage(Stream);
        }
    }
}
