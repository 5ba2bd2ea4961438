using Xamarin.Forms;

namespace VelmeLia.Renders
{
    /// <summary>
    /// A chip: its text on a rounded, coloured background, as the consult page shows each filter
    /// in use.
    /// </summary>
    public class MaterialChipView : Frame
    {
        private readonly Label _label = new Label();

        public MaterialChipView()
        {
            CornerRadius = 15;
            HasShadow = false;
            Padding = new Thickness(12, 6);
            Content = _label;
        }

        public string Text
        {
            get => _label.Text;
            set => _label.Text = value;
        }

        public Color ChipBackgroundColor
        {
            get => BackgroundColor;
            set => BackgroundColor = value;
        }

        public Color TextColor
        {
            get => _label.TextColor;
            set => _label.TextColor = value;
        }
    }
}
