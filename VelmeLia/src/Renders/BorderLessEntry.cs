/*
 * Declares an Entry subtype that adds no members or behavior.
 */
using Xamarin.Forms;

namespace VelmeLia.Renders
{
    public class BorderLessEntry : Entry
    {
        public BorderLessEntry()
        {
        }
    }
}
