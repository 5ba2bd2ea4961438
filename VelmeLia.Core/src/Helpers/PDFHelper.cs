using System;
using System.IO;
using PDFtoImage;
using Xamarin.Essentials;

namespace VelmeLia.Core.Helpers
{
    public static class PDFHelper
    {
        /// <summary>
        /// Renders the first page of the PDF to a JPEG file in the cache folder and returns the
        /// file's path, ready for the thermal printer reports.
        /// </summary>
        public static string ConvertToImage(MemoryStream pdf)
        {
            var path = Path.Combine(FileSystem.CacheDirectory, $"{Guid.NewGuid():N}.jpg");
            Conversion.SaveJpeg(path, pdf.ToArray(), 0);
            return path;
        }
    }
}
