using Xamarin.Forms;

namespace VelmeLia.Renders
{
    /// <summary>
    /// Adds nothing to Image, so a platform renderer can target this type to let the picture be
    /// pinched and zoomed.
    /// </summary>
    public class ZoomImage : Image
    {
        public ZoomImage()
        {
        }
    }
}
