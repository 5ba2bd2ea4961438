/*
 * Formats the discount or surcharge of an Itens for display. The parameter "desconto" selects
 * Desconto with TipoDesconto, and any other parameter selects Acrescimo with TipoAcrescimo.
 * Percentages get a "%" suffix; other values use currency format in the current culture.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using VelmeLia.Database.Collections;
using VelmeLia.Dialogs;
using VelmeLia.Models;
using VelmeLia.ViewModels;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace VelmeLia.Converters
{
    public class ItensValorTipoConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                Itens src = (Itens)value;
                // A null parameter does not match, so it falls to the surcharge branch. A
                // non-string parameter throws at the cast.
                if((string)parameter == "desconto")
                {
                    if(src.TipoDesconto == TipoValor.Porcentagem)
                    {
                        // This has no format string: a discount of 10 shows as "10%".
                        return src.Desconto.ToString() + "%";
                    }
                    else
                    {
                        return src.Desconto.ToString("C");
                    }
                }
                else
                {
                    if (src.TipoAcrescimo == TipoValor.Porcentagem)
                    {
                        return src.Acrescimo.ToString() + "%";
                    }
                    else
                    {
                        return src.Acrescimo.ToString("C");
                    }
                }
                
            }
            else
            {
                // A missing item shows as "0%" whichever field was asked for.
                return "0%";
            }

            
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
