using System;
using System.Globalization;
using Xamarin.Forms;

namespace VelmeLia.Converters
{
    /// <summary>
    /// Colours a credit/debit amount: a debit (below zero) in the danger colour, a credit (above
    /// zero) in the accept colour, zero in the default text colour.
    /// </summary>
    public class ColorCredDebConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var valor = System.Convert.ToDouble(value ?? 0);
            if (valor < 0)
            {
                return Color.FromHex("#C62828");
            }
            if (valor > 0)
            {
                return Color.FromHex("#2E7D32");
            }
            return Color.Default;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
