/*
 * Turns an int id into an image. If the file "<id>.jpg" exists through FileManager, its bytes are
 * used. Otherwise an embedded placeholder image is returned.
 */
using FFImageLoading.Forms;
using System;
using System.Globalization;
using Xamarin.Forms;
using static VelmeLia.Utils.FileManagerUtil;
using System.IO;

namespace VelmeLia.Converters
{
    class ToStreamConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
           
            // The value must be a boxed int, or the cast throws.
            string filename = ((int)value).ToString() + ".jpg";

            if (FileManager.IsFileExist(filename))
            {
                // The factory reads the file each time the stream is requested, not at convert
                // time.
                return ImageSource.FromStream(() =>
                {
                    var bytes = FileManager.GetFile(filename);
                    return new MemoryStream(bytes);
                });
            }

            return new EmbeddedResourceImageSource(new Uri("resource://VelmeLia.Images.semImagem.jpg"));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
