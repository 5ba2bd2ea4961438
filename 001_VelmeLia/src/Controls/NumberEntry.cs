using System;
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
        /// Setting Text inside the handler raises TextChanged again; this flag flips on every call
        /// so that the nested call is skipped.
        /// </summary>
        private bool _auxEventChanged = true;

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
                        // Parsing uses the current culture, so the comma is read as the decimal
                        // separator only under cultures that use one.
                        doubleValue = Double.Parse(value);
                    }
                    this.Text = doubleValue.ToString(EntryType + DecimalDigits.ToString());

                    Value = doubleValue;

                    //Make sure cursor is always to the right
                    this.CursorPosition = this.Text.Length;
                }
            }

            _auxEventChanged = !_auxEventChanged;

        }
    }
}
