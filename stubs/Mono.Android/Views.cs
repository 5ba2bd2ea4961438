// Stand-in for Mono.Android's Android.Views, Android.Widget and Android.Graphics: not the real
// Android. Views form a tree that FindViewById searches; nothing is drawn.
using System.Collections.Generic;
using Android.Content;

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int r, int g, int b, int a)
        {
            R = (byte)r;
            G = (byte)g;
            B = (byte)b;
            A = (byte)a;
        }

        public byte A { get; }

        public byte R { get; }

        public byte G { get; }

        public byte B { get; }

        public int ToArgb() => (A << 24) | (R << 16) | (G << 8) | B;

        public override string ToString() => "#" + ((uint)ToArgb()).ToString("X8");
    }
}

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public int Id { get; set; }

        /// <summary>
        /// This view or the first descendant with the id, else null.
        /// </summary>
        public View FindViewById(int id)
        {
            // An id of 0 gives null in this stub; Android's FindViewById checks for View.NO_ID,
            // which is -1.
            if (id == 0)
            {
                return null;
            }
            if (Id == id)
            {
                return this;
            }
            if (this is ViewGroup group)
            {
                foreach (var child in group.Children)
                {
                    var found = child.FindViewById(id);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }
    }

    public class ViewGroup : View
    {
        readonly List<View> _children = new List<View>();

        public ViewGroup(Context context)
            : base(context)
        {
        }

        public IReadOnlyList<View> Children => _children;

        public void AddView(View child) => _children.Add(child);
    }
}

namespace Android.Widget
{
    public class ImageView : Android.Views.View
    {
        public ImageView(Context context)
            : base(context)
        {
        }

        /// <summary>
        /// The tint last set, or null.
        /// </summary>
        public Android.Graphics.Color? ColorFilter { get; private set; }

        public void SetColorFilter(Android.Graphics.Color color) => ColorFilter = color;
    }

    /// <summary>
    /// A query field with its magnifier icon ("android:id/search_mag_icon").
    /// </summary>
    public class SearchView : Android.Views.ViewGroup
    {
        public SearchView(Context context)
            : base(context)
        {
            AddView(new ImageView(context) { Id = Android.Content.Res.Resources.Register("android:id/search_mag_icon") });
        }

        public string Query { get; private set; } = "";

        /// <summary>
        /// The submit argument is ignored in this stub; Android's SearchView also submits a
        /// non-empty query when submit is true.
        /// </summary>
        public void SetQuery(string query, bool submit) => Query = query ?? "";
    }
}
