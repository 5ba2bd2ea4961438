/*
 * Declares another Entry subtype that adds no members or behavior.
 */
using Xamarin.Forms;

namespace VelmeLia.Renders
{
    public class EntryFloatingLabel: Entry
    {
        public EntryFloatingLabel()
        {                
        }
    }
}
