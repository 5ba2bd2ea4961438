using System;
using System.Globalization;
using Xamarin.Forms;

namespace VelmeLia.Converters
{
    /// <summary>
    /// Text colour of a product row by its stock balance: red when the balance is negative, the
    /// label's own colour otherwise.
    /// </summary>
    public class ColorEstoqueNegatvoConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is double saldo && saldo < 0 ? Color.Red : Color.Default;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
