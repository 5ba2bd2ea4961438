/*
 * Returns the bound value minus the parameter taken as a percentage of it.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace VelmeLia.Converters
{
    public class PercentDiscontConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double dvalue = 0;
            double dparameter = double.Parse(parameter.ToString());

            double dvalor = double.Parse(value.ToString());

            // For example, a value of 200 with parameter 15 gives 30 here, so 170 is returned.
            dvalue = (dvalor * dparameter) / 100;

            return dvalor - dvalue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
