using Xamarin.Forms;

namespace VelmeLia.Renders
{
    /// <summary>
    /// Adds nothing to Image, so a platform renderer can target this type to draw the image with
    /// pinch zoom.
    /// </summary>
    public class ZoomImage : Image
    {
        public ZoomImage()
        {
        }
    }
}
