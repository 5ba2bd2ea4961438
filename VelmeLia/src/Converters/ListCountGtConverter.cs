using System;
using System.Collections;
using System.Globalization;
using Xamarin.Forms;

namespace VelmeLia.Converters
{
    /// <summary>
    /// Returns whether the bound list has more items than the number passed as the converter
    /// parameter (0 when there is none); a null list counts as empty.
    /// </summary>
    public class ListCountGtConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var count = (value as ICollection)?.Count ?? 0;
            int.TryParse(parameter?.ToString(), out var checkAgainst);
            return count > checkAgainst;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
