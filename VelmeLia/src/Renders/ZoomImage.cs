using Xamarin.Forms;

namespace VelmeLia.Renders
{
    /// <summary>
    /// The product image of the zoom popup; adds nothing to Image, so a platform renderer can
    /// target this type to let the user zoom the picture.
    /// </summary>
    public class ZoomImage : Image
    {
    }
}
