/*
 * Tints the magnifying-glass icon of a Xamarin.Forms SearchBar white smoke on Android. Once the
 * base renderer has set up the native control, the platform search_mag_icon view is looked up by
 * resource name and given a color filter.
 */
using Android.Content;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace VelmeLia.Droid
{
    public class SearchBarIconColorCustomRenderer : SearchBarRenderer
    {
        public SearchBarIconColorCustomRenderer(Context context)
            : base(context)
        {
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.SearchBar> e)
        {
            // The base call must come first because it sets up Control, which the lookup below
            // reads.
            base.OnElementChanged(e);

            var searchIcon = Control?.FindViewById(Context.Resources.GetIdentifier("android:id/search_mag_icon", null, null)) as ImageView;
            searchIcon?.SetColorFilter(Xamarin.Forms.Color.WhiteSmoke.ToAndroid());
        }
    }
}
