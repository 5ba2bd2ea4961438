using System;
using System.Globalization;
using Xamarin.Forms;

namespace VelmeLia.Converters
{
    /// <summary>
    /// Returns whether the bound text is null or empty, the opposite of IsNotNullOrEmptyConverter.
    /// </summary>
    public class IsNullOrEmptyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.IsNullOrEmpty(value?.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
