/*
 * Shows numbers as currency with three decimals, and reads edited text back as an amount in
 * thousandths.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace VelmeLia.Converters
{
    public class EntryDecimalConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (decimal.TryParse(value.ToString(), out decimal d))
            {
                NumberFormatInfo format = culture.NumberFormat;

                // ToString without a culture formats in the thread's current culture.
                return decimal.Parse(value.ToString()).ToString("C3");
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // All non-digits are dropped, including separators and currency symbols.
            var digitsOnly = System.Text.RegularExpressions.Regex.Replace(value.ToString(), @"\D", "");

            if (digitsOnly.Length <= 0)
            {
                return 0m;
            }

            // Digit strings beyond the long range fail to parse and give 0.
            if (!long.TryParse(digitsOnly, out long number))
            {
                return 0m;
            }

            if (number <= 0)
            {
                return 0m;
            }

            // For example, "12,345" gives the digits 12345, which becomes 12.345.
            return (decimal)number / 1000;
        }
    }
}
