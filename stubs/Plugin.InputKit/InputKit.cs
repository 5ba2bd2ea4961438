// Stand-in for Plugin.InputKit: not the real library. The app imports its namespaces and uses
// none of its controls; one small working type stands in each.
using System;
using Xamarin.Forms;

namespace Plugin.InputKit
{
    /// <summary>
    /// The platform start-up call.
    /// </summary>
    public static class InputKitPlatform
    {
        public static bool IsInitialized { get; private set; }

        public static void Init()
        {
            IsInitialized = true;
        }
    }
}

namespace Plugin.InputKit.Shared.Controls
{
    /// <summary>
    /// A check box with a caption: a tap toggles IsChecked and raises CheckChanged.
    /// </summary>
    public class CheckBox : StackLayout
    {
        public static readonly BindableProperty IsCheckedProperty =
            BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(CheckBox), false, BindingMode.TwoWay, propertyChanged: OnIsCheckedChanged);

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(CheckBox), null, propertyChanged: OnTextChanged);

        readonly Label _box = new Label { Text = "[ ]" };
        readonly Label _caption = new Label();

        public event EventHandler CheckChanged;

        public CheckBox()
        {
            Orientation = StackOrientation.Horizontal;
            Children.Add(_box);
            Children.Add(_caption);
            var tap = new TapGestureRecognizer();
            tap.Tapped += (sender, e) => IsChecked = !IsChecked;
            GestureRecognizers.Add(tap);
        }

        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        static void OnIsCheckedChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var checkBox = (CheckBox)bindable;
            checkBox._box.Text = (bool)newValue ? "[x]" : "[ ]";
            checkBox.CheckChanged?.Invoke(checkBox, EventArgs.Empty);
        }

        static void OnTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((CheckBox)bindable)._caption.Text = (string)newValue;
        }
    }
}
