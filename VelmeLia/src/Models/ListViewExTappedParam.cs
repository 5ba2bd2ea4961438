/*
 * Pairs an integer index with an untyped item object.
 */
namespace VelmeLia.Models
{
    public class ListViewExTappedParam
    {
        public int Index { get; set; }
        public object Item { get; set; }
    }
}
