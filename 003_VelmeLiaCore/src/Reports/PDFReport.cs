using System;
using System.IO;
using VelmeLia.Core.Helpers;

namespace VelmeLia.Core.Reports
{
    /// <summary>
    /// Base for PDF reports; Stream must be filled before Save or ToImage are used.
    /// </summary>
    public abstract class PDFReport
    {
        protected readonly float Width;

        public MemoryStream Stream { get; set; }

        protected PDFReport(float width)
        {
            Width = width;
        }

        public void Save(string path)
        {
            // OpenOrCreate does not truncate, so writing a shorter report over an existing longer
            // file leaves its old tail bytes.
            using (var fs = new FileStream(path, FileMode.OpenOrCreate))
            {
                Stream.WriteTo(fs);
            }
        }

        public void Generate(int quantity = 1)
        {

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
