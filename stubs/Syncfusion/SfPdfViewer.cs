// Stand-in for Syncfusion.SfPdfViewer.XForms: not the real library. Pages are rendered by the
// PDFtoImage package.
using System;
using System.IO;
using PDFtoImage;
using Syncfusion.Licensing;
using Xamarin.Forms;

namespace Syncfusion.SfPdfViewer.XForms
{
    /// <summary>
    /// Holds one PDF document; ExportAsImage renders a page of it to a JPEG.
    /// </summary>
    public class SfPdfViewer : View
    {
        byte[] _document;
        bool _warned;

        public int PageCount { get; private set; }

        public bool IsDocumentLoaded => _document != null;

        /// <summary>
        /// Reads the whole stream; the stream stays open and belongs to the caller.
        /// </summary>
        public void LoadDocument(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }
            Warn();
            var copy = new MemoryStream();
            stream.CopyTo(copy);
            var bytes = copy.ToArray();
            PageCount = Conversion.GetPageCount(bytes);
            _document = bytes;
        }

        /// <summary>
        /// The page (0-based) as a JPEG image in a stream positioned at its start.
        /// </summary>
        public Stream ExportAsImage(int pageIndex)
        {
            if (_document == null)
            {
                throw new InvalidOperationException("No document is loaded");
            }
            if (pageIndex < 0 || pageIndex >= PageCount)
            {
                throw new ArgumentOutOfRangeException(nameof(pageIndex), "The document has " + PageCount + " page(s)");
            }
            Warn();
            var image = new MemoryStream();
            Conversion.SaveJpeg(image, _document, pageIndex);
            image.Position = 0;
            return image;
        }

        /// <summary>
        /// The licence warning, once per viewer.
        /// </summary>
        void Warn()
        {
            if (!_warned)
            {
                _warned = true;
                SyncfusionLicenseProvider.WarnIfUnlicensed(nameof(SfPdfViewer));
            }
        }

        public void Unload()
        {
            _document = null;
            PageCount = 0;
        }
    }
}
