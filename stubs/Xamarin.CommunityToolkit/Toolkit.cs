// Stand-in for Xamarin.CommunityToolkit (converters, EventToCommandBehavior, Expander, XCT.Init):
// not the real library.
using System;
using System.Globalization;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.Converters")]
[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.Behaviors")]
[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.UI.Views")]
[assembly: XmlnsPrefix("http://xamarin.com/schemas/2020/toolkit", "xct")]

namespace Xamarin.CommunityToolkit.Helpers
{
    public static class XCT
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// Called by the platform head before the toolkit's types are used.
        /// </summary>
        public static void Init()
        {
            IsInitialized = true;
        }
    }
}

namespace Xamarin.CommunityToolkit.Converters
{
    /// <summary>
    /// true ↔ false, both ways. A value that is not a bool counts as false.
    /// </summary>
    public class InvertedBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not a bool gives true here, where the toolkit's
            // InvertedBoolConverter throws an ArgumentException.
            return !(value is bool flag && flag);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool flag && flag);
        }
    }

    /// <summary>
    /// Compares the bound value with ComparingValue using ComparisonOperator, giving a bool.
    /// </summary>
    public class CompareConverter : IValueConverter
    {
        [Flags]
        public enum OperatorType
        {
            NotEqual = 0,
            Smaller = 1,
            SmallerOrEqual = 2,
            Equal = 4,
            Greater = 8,
            GreaterOrEqual = 16
        }

        public IComparable ComparingValue { get; set; }

        public OperatorType ComparisonOperator { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (ComparingValue == null)
            {
                throw new InvalidOperationException("CompareConverter needs a ComparingValue");
            }
            if (value == null)
            {
                return false;
            }
            object comparable = value;
            if (value.GetType() != ComparingValue.GetType() && value is IConvertible)
            {
                comparable = System.Convert.ChangeType(value, ComparingValue.GetType(), CultureInfo.InvariantCulture);
            }
            var order = ComparingValue.CompareTo(comparable);
            // order compares ComparingValue with the value, so it is reversed here.
            switch (ComparisonOperator)
            {
                case OperatorType.Smaller:
                    return order > 0;
                case OperatorType.SmallerOrEqual:
                    return order >= 0;
                case OperatorType.Equal:
                    return order == 0;
                case OperatorType.Greater:
                    return order < 0;
                case OperatorType.GreaterOrEqual:
                    return order <= 0;
                default:
                    return order != 0;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("CompareConverter converts one way only");
        }
    }
}

namespace Xamarin.CommunityToolkit.Behaviors
{
    /// <summary>
    /// Runs Command when the attached element raises the event named EventName; the command gets
    /// CommandParameter, or the event's arguments when no parameter is set. The behavior's
    /// BindingContext follows the element's.
    /// </summary>
    public class EventToCommandBehavior : Behavior<VisualElement>
    {
        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior));

        VisualElement _view;
        EventInfo _event;
        Delegate _handler;

        public string EventName
        {
            get => (string)GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        protected override void OnAttachedTo(VisualElement bindable)
        {
            base.OnAttachedTo(bindable);
            _view = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnViewBindingContextChanged;
            _event = bindable.GetType().GetRuntimeEvent(EventName ?? string.Empty)
                ?? throw new ArgumentException("EventToCommandBehavior: " + bindable.GetType().Name + " has no event named '" + EventName + "'");
            var method = typeof(EventToCommandBehavior).GetMethod(nameof(OnEventRaised), BindingFlags.Instance | BindingFlags.NonPublic);
            _handler = Delegate.CreateDelegate(_event.EventHandlerType, this, method);
            _event.AddEventHandler(bindable, _handler);
        }

        protected override void OnDetachingFrom(VisualElement bindable)
        {
            _event?.RemoveEventHandler(bindable, _handler);
            bindable.BindingContextChanged -= OnViewBindingContextChanged;
            _event = null;
            _handler = null;
            _view = null;
            base.OnDetachingFrom(bindable);
        }

        void OnViewBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = _view.BindingContext;
        }

        void OnEventRaised(object sender, object eventArgs)
        {
            var command = Command;
            // The event arguments reach the command unchanged, because this stub has no
            // EventArgsConverter property; the toolkit's behavior can pass them through one first.
            var parameter = CommandParameter ?? eventArgs;
            if (command != null && command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }
        }
    }
}

namespace Xamarin.CommunityToolkit.UI.Views
{
    /// <summary>
    /// A header that stays visible and a content shown only while IsExpanded; tapping the header
    /// toggles IsExpanded.
    /// </summary>
    public class Expander : StackLayout
    {
        public static readonly BindableProperty HeaderProperty =
            BindableProperty.Create(nameof(Header), typeof(View), typeof(Expander), null, propertyChanged: OnPartChanged);

        public static readonly BindableProperty ContentProperty =
            BindableProperty.Create(nameof(Content), typeof(View), typeof(Expander), null, propertyChanged: OnPartChanged);

        public static readonly BindableProperty IsExpandedProperty =
            BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(Expander), false, BindingMode.TwoWay, propertyChanged: OnIsExpandedChanged);

        readonly TapGestureRecognizer _headerTap = new TapGestureRecognizer();

        public event EventHandler Tapped;

        public Expander()
        {
            Spacing = 0;
            _headerTap.Tapped += (sender, e) => Toggle();
        }

        public View Header
        {
            get => (View)GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public View Content
        {
            get => (View)GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        public bool IsExpanded
        {
            get => (bool)GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }

        /// <summary>
        /// What a tap on the header does.
        /// </summary>
        public void Toggle()
        {
            IsExpanded = !IsExpanded;
            Tapped?.Invoke(this, EventArgs.Empty);
        }

        static void OnPartChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var expander = (Expander)bindable;
            if (oldValue is View oldView)
            {
                oldView.GestureRecognizers.Remove(expander._headerTap);
            }
            expander.Rebuild();
        }

        static void OnIsExpandedChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var expander = (Expander)bindable;
            if (expander.Content != null)
            {
                // The content is shown or hidden at once, with no animation, unlike the toolkit's
                // Expander, which animates the change.
                expander.Content.IsVisible = (bool)newValue;
            }
        }

        void Rebuild()
        {
            Children.Clear();
            if (Header != null)
            {
                if (!Header.GestureRecognizers.Contains(_headerTap))
                {
                    Header.GestureRecognizers.Add(_headerTap);
                }
                Children.Add(Header);
            }
            if (Content != null)
            {
                Content.IsVisible = IsExpanded;
                Children.Add(Content);
            }
        }
    }
}
