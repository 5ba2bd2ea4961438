// Stand-in for Xamarin.Forms.ConvertersPack (InvertedBooleanConverter): not the real library.
using System;
using System.Globalization;

namespace Xamarin.Forms.ConvertersPack
{
    /// <summary>
    /// true ↔ false, both ways. A value that is not a bool counts as false.
    /// </summary>
    public class InvertedBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool flag && flag);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool flag && flag);
        }
    }
}
