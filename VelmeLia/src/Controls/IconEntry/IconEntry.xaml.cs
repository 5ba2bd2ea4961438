/*
 * Wraps an inner entry and image, both declared in the XAML part, in a view whose bindable
 * properties forward text, placeholder, password mode and image source to them. Each property's
 * static change callback pushes the new value into its child control. For text, the entry's
 * TextChanged handler also writes typed input back, so a two-way binding on EntryText sees what
 * the user types. The constructor calls InitializeComponent before attaching that handler, because
 * the entry field is only set once it has run.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelmeLia.Controls.IconEntry
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IconEntry : ContentView
    {
        /// <summary>
        /// Entry Bindable Property Text
        /// </summary>
        public static BindableProperty EntryTextProperty = BindableProperty.Create("EntryText", typeof(string), typeof(IconEntry), string.Empty, BindingMode.TwoWay, null, EntryTextPropertyChanged);

        public string EntryText
        {
            get { return (string)GetValue(EntryTextProperty); }
            set { SetValue(EntryTextProperty, value); }
        }

        /// <summary>
        /// Also runs when Entry_TextChanged copies typed text back, so the entry then receives the
        /// text it already shows; a null value clears the entry.
        /// </summary>
        public static void EntryTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as IconEntry).entry.Text = newValue?.ToString();
        }

        /// <summary>
        /// Entry Bindable Property Placeholder
        /// </summary>
        public static BindableProperty EntryPlaceholderProperty = BindableProperty.Create("Placeholder", typeof(string), typeof(IconEntry), string.Empty, BindingMode.TwoWay, null, EntryPlaceholderPropertyChanged);

        public string Placeholder
        {
            get { return (string)GetValue(EntryPlaceholderProperty); }
            set { SetValue(EntryPlaceholderProperty, value); }
        }

        public static void EntryPlaceholderPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as IconEntry).entry.Placeholder = newValue?.ToString();
        }

        /// <summary>
        /// Entry Bindable Property IsPassword
        /// </summary>
        public static BindableProperty EntryIsPasswordProperty = BindableProperty.Create("IsPassword", typeof(bool), typeof(IconEntry), false, BindingMode.TwoWay, null, EntryIsPasswordPropertyChanged);

        public bool IsPassword
        {
            get { return (bool)GetValue(EntryIsPasswordProperty); }
            set { SetValue(EntryIsPasswordProperty, value); }
        }

        /// <summary>
        /// Unlike the text callbacks, there is no null check here; the value comes from a
        /// bool-typed property.
        /// </summary>
        public static void EntryIsPasswordPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as IconEntry).entry.IsPassword = (bool)newValue;
        }

        /// <summary>
        /// Image Bindable Property Source
        /// </summary>
        public static BindableProperty ImageProperty = BindableProperty.Create("Image", typeof(ImageSource), typeof(IconEntry), default(ImageSource), BindingMode.TwoWay, null, ImageSourcePropertyChanged);

        public ImageSource Image
        {
            get { return (ImageSource)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }

        /// <summary>
        /// The default image is null, so the image stays empty until a source is set.
        /// </summary>
        public static void ImageSourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as IconEntry).image.Source = (ImageSource)newValue;
        }

        public IconEntry()
        {
            InitializeComponent();

            // Subscribed once here, so every edit made in the entry reaches EntryText.
            entry.TextChanged += Entry_TextChanged;
        }

        /// <summary>
        /// Set Entry Text Bindable
        /// </summary>
        private void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Sets the bindable property, which runs its change callback and updates any two-way
            // binding source.
            EntryText = e.NewTextValue;
        }
    }
}
