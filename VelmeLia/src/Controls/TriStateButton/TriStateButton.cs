/*
 * A Button whose tap switches a bound flag on and whose look follows that flag. Aplicar is the
 * change handler of State and of every Selected property, so changing a Selected colour while
 * State is on repaints the button at once. Aplicar reads the current State rather than the value
 * that changed. Only outside code turns State back off, through the two-way binding.
 */
using Xamarin.Forms;

namespace VelmeLia.Controls.TriStateButton
{
    /// <summary>
    /// Sort button that stays chosen: a tap turns State on, and while State is on the button wears
    /// its Selected colours and border; turned off (by the view model) it goes back to its own.
    /// </summary>
    public class TriStateButton : Button
    {
        public static readonly BindableProperty StateProperty = BindableProperty.Create(nameof(State), typeof(bool), typeof(TriStateButton), false, BindingMode.TwoWay, null, Aplicar);

        public bool State
        {
            get { return (bool)GetValue(StateProperty); }
            set { SetValue(StateProperty, value); }
        }

        public static readonly BindableProperty BackgroundColorSelectedProperty = BindableProperty.Create(nameof(BackgroundColorSelected), typeof(Color), typeof(TriStateButton), Color.Default, BindingMode.OneWay, null, Aplicar);

        public Color BackgroundColorSelected
        {
            get { return (Color)GetValue(BackgroundColorSelectedProperty); }
            set { SetValue(BackgroundColorSelectedProperty, value); }
        }

        public static readonly BindableProperty TextColorSelectedProperty = BindableProperty.Create(nameof(TextColorSelected), typeof(Color), typeof(TriStateButton), Color.Default, BindingMode.OneWay, null, Aplicar);

        public Color TextColorSelected
        {
            get { return (Color)GetValue(TextColorSelectedProperty); }
            set { SetValue(TextColorSelectedProperty, value); }
        }

        public static readonly BindableProperty BorderColorSelectedProperty = BindableProperty.Create(nameof(BorderColorSelected), typeof(Color), typeof(TriStateButton), Color.Default, BindingMode.OneWay, null, Aplicar);

        public Color BorderColorSelected
        {
            get { return (Color)GetValue(BorderColorSelectedProperty); }
            set { SetValue(BorderColorSelectedProperty, value); }
        }

        /// <summary>
        /// -1 matches Button's own BorderWidth default, which leaves the platform's border width
        /// when nothing is set.
        /// </summary>
        public static readonly BindableProperty BorderWidthSelectedProperty = BindableProperty.Create(nameof(BorderWidthSelected), typeof(double), typeof(TriStateButton), -1d, BindingMode.OneWay, null, Aplicar);

        public double BorderWidthSelected
        {
            get { return (double)GetValue(BorderWidthSelectedProperty); }
            set { SetValue(BorderWidthSelectedProperty, value); }
        }

        public TriStateButton()
        {
            // A tap while State is already true changes nothing, so Aplicar does not run again.
            Clicked += (sender, e) => State = true;
        }

        /// <summary>
        /// Off, the button's own values (its style's) come back.
        /// </summary>
        private static void Aplicar(BindableObject bindable, object oldValue, object newValue)
        {
            var botao = (TriStateButton)bindable;
            // When a Selected property changed, newValue is a colour or a width, so the flag is
            // read from the property instead.
            if (botao.State)
            {
                botao.BackgroundColor = botao.BackgroundColorSelected;
                botao.TextColor = botao.TextColorSelected;
                botao.BorderColor = botao.BorderColorSelected;
                botao.BorderWidth = botao.BorderWidthSelected;
            }
            else
            {
                // ClearValue removes the local value, so the style setter, or else the property
                // default, applies again; assigning Color.Default would instead keep a local value
                // that sits above the style. Colours set directly on the button are local values
                // too, and they are dropped here.
                botao.ClearValue(BackgroundColorProperty);
                botao.ClearValue(TextColorProperty);
                botao.ClearValue(BorderColorProperty);
                botao.ClearValue(BorderWidthProperty);
            }
        }
    }
}
