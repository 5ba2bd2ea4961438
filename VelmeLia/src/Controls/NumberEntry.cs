using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelmeLia.Controls
{
    /// <summary>
    /// Entry that reformats typed digits as a fixed-decimal number, e.g. currency, and keeps the
    /// parsed number in Value.
    /// </summary>
    public class NumberEntry : Entry
    {
        public double Value
        {
            get;
            set;
        }

        /// <summary>
        /// Setting Text inside the handler to another text raises TextChanged again; this flag is
        /// set only then, so that the nested call is skipped.
        /// </summary>
        private bool _auxEventChanged = false;

        public int DecimalDigits
        {
            get;
            set;
        } = 2;

        public string EntryType
        {
            get;
            set;
        } = "C";

        public NumberEntry()
        {
            TextChanged += CurrencyEntry_TextChanged;
        }

        private void CurrencyEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            if(!_auxEventChanged)
            {
                if (e.OldTextValue != e.NewTextValue)
                {
                    String value = e.NewTextValue;

                    value = Regex.Replace(value, "[-]?[^\\d]", "");
                    if (value.Length > DecimalDigits)
                    {
                        //Add , 
                        value = value.Insert(value.Length - DecimalDigits, ",");
                    }
                    else
                    {
                        //Pad with 0's and add ,
                        value = "0," + value.PadLeft(DecimalDigits, '0');
                    }
                    double doubleValue = 0;
                    if (!string.IsNullOrEmpty(value))
                    {
                        // The comma added above is read as the decimal separator under any
                        // culture; the text below is shown in the current one.
                        doubleValue = Double.Parse(value, new CultureInfo("pt-BR"));
                    }
                    string texto = doubleValue.ToString(EntryType + DecimalDigits.ToString());
                    _auxEventChanged = texto != e.NewTextValue;
                    this.Text = texto;

                    Value = doubleValue;

                    //Make sure cursor is always to the right
                    this.CursorPosition = this.Text.Length;
                }
            }
            else
            {
                _auxEventChanged = false;
            }

        }
    }
}
