using System;
using System.Globalization;
using Xamarin.Forms;

namespace VelmeLia.Converters
{
    /// <summary>
    /// Shows a double as text in an entry and reads the typed text back; text that is not a number
    /// reads as 0.
    /// </summary>
    public class DoubleToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value?.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return double.TryParse(value?.ToString(), out double numero) ? numero : 0d;
        }
    }
}
