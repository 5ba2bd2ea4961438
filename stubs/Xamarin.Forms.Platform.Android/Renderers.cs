// Stand-in for Xamarin.Forms.Platform.Android's renderers (ViewRenderer, SearchBarRenderer,
// ElementChangedEventArgs, ColorExtensions): not the real Android platform. A renderer pairs a
// Forms element with a native view of the host; nothing is drawn.
using System;
using Android.Content;
using Android.Widget;

namespace Xamarin.Forms.Platform.Android
{
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }

        public TElement NewElement { get; }
    }

    public abstract class ViewRenderer<TView, TNativeView> : global::Android.Views.ViewGroup
        where TView : View
        where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer(Context context)
            : base(context)
        {
        }

        public TView Element { get; private set; }

        public TNativeView Control { get; private set; }

        public void SetElement(TView element)
        {
            var old = Element;
            Element = element;
            OnElementChanged(new ElementChangedEventArgs<TView>(old, element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
        }

        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
            AddView(control);
        }
    }

    public class SearchBarRenderer : ViewRenderer<SearchBar, SearchView>
    {
        public SearchBarRenderer(Context context)
            : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<SearchBar> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement == null)
            {
                return;
            }
            if (Control == null)
            {
                SetNativeControl(new SearchView(Context));
            }
            // Only the text is copied, once for each new element. The real renderer also applies
            // the placeholder, colours and later property changes, and it sends typed text back to
            // the SearchBar.
            Control.SetQuery(e.NewElement.Text, false);
        }
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color self)
        {
            return new global::Android.Graphics.Color(Channel(self.R), Channel(self.G), Channel(self.B), Channel(self.A));
        }

        static int Channel(double value) => (int)Math.Round(Math.Max(0, Math.Min(1, value)) * 255);
    }
}
