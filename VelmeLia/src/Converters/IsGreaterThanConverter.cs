/*
 * Returns whether the bound value is greater than the converter parameter. Both are parsed from
 * their text with double.TryParse, and the converter works one way only.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace VelmeLia.Converters
{
    public class IsGreaterThanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double checkAgainst, numericValue;
            if (double.TryParse(value.ToString(), out numericValue) && double.TryParse(parameter.ToString(), out checkAgainst))
            {
                return numericValue > checkAgainst;
            }
            else
            {
                // This throws if either side fails to parse. A null value or parameter throws
                // earlier, at ToString.
                throw new Exception("Value is not a numeric type");
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
    
}
