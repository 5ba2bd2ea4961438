using System;
using System.Globalization;
using Xamarin.Forms;

namespace VelmeLia.Converters
{
    /// <summary>
    /// Returns whether the bound text has content, so a row shows only when its value is filled.
    /// </summary>
    public class IsNotNullOrEmptyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !string.IsNullOrEmpty(value?.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
