using System;
using System.Globalization;
using Xamarin.Forms;

namespace VelmeLia.Converters
{
    /// <summary>
    /// Applies a mask where "#" stands for one input character and every other character is a
    /// literal inserted around the input.
    /// </summary>
    public class MaskConverter : IValueConverter
    {
        // Convert text to masked text
        // mask: #: character of the text
        //       any other: separator
        public object Convert(object value, Type targetType,
                              object parameter, CultureInfo culture)
        {
            string mask = (string)parameter;
            string text = (string)value;

            // Do not mask if text is initially empty
            if (value != null && mask.Length >= text.Length)
            {
                int n = 0;
                string res = "";
                // Strips separators that already appear in the input, so re-masking text that is
                // already masked does not double them.
                for (int i = 0; i < text.Length; i++)
                {
                    String separador = mask.Substring(i, 1);
                    if (separador != "#")
                    { 
                        //Remove separator from number
                        text = text.Replace(separador,"");
                    }
                }
                for (int i = 0; i < text.Length; i++)
                {
                    if (n < mask.Length)
                    {
                        string test = "";
                        // Literal mask characters are copied until the next "#", which then takes
                        // the current input character. With mask "##.##" and input "1234", this
                        // gives "12.34".
                        while (test != "#")
                        {
                            // Get character of mask; past its end the input character is copied
                            test = n < mask.Length ? mask.Substring(n, 1) : "#";
                            if (test == "#")
                            {
                                //Add numbers circled by mask
                                res = res + text.Substring(i, 1);
                            }
                            else
                            {
                                res = res + test;
                            }
                            n = n + 1;
                        }
                    }
                    else
                    {
                        // Input left over after the mask runs out is appended without separators.
                        res = res + text.Substring(i, 1);
                    }
                }

                return res;

            }
            return value;
        }

        // Convert masked text back to plain text
        public object ConvertBack(object value, Type targetType,
                                  object parameter, CultureInfo culture)
        {
            string mask = (string)parameter;
            string text = (string)value;

            // Removes every literal mask character from the whole text, wherever it appears, not
            // only at its mask position.
            for (int i = 0; i < mask.Length; i++)
            {
                String separador = mask.Substring(i, 1);
                if (separador != "#")
                {
                    //Remove separator from masked text
                    text = text.Replace(separador, "");
                }
            }
            return text;
        }
    }
}
