// Stand-in for Prism.Forms (Prism.Behaviors.EventToCommandBehavior): not the real library.
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace Prism.Behaviors
{
    /// <summary>
    /// A behavior whose BindingContext follows the element it is attached to.
    /// </summary>
    public class BehaviorBase<T> : Behavior<T> where T : BindableObject
    {
        public T AssociatedObject { get; private set; }

        protected override void OnAttachedTo(T bindable)
        {
            base.OnAttachedTo(bindable);
            AssociatedObject = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnAssociatedBindingContextChanged;
        }

        protected override void OnDetachingFrom(T bindable)
        {
            bindable.BindingContextChanged -= OnAssociatedBindingContextChanged;
            AssociatedObject = null;
            base.OnDetachingFrom(bindable);
        }

        void OnAssociatedBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = AssociatedObject.BindingContext;
        }
    }

    /// <summary>
    /// Runs Command when the attached element raises the event named EventName. The command
    /// gets CommandParameter, or the event's arguments when no parameter is set.
    /// </summary>
    public class EventToCommandBehavior : BehaviorBase<BindableObject>
    {
        /// <summary>
        /// Only EventName, Command and CommandParameter exist here. Prism's behavior also has
        /// EventArgsConverter, EventArgsConverterParameter and EventArgsParameterPath, so in this
        /// stub the command gets the raw event arguments whenever no parameter is set.
        /// </summary>
        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior));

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

        protected override void OnAttachedTo(BindableObject bindable)
        {
            base.OnAttachedTo(bindable);
            _event = bindable.GetType().GetRuntimeEvent(EventName ?? string.Empty)
                ?? throw new ArgumentException("EventToCommandBehavior: " + bindable.GetType().Name + " has no event named '" + EventName + "'");
            var method = typeof(EventToCommandBehavior).GetMethod(nameof(OnEventRaised), BindingFlags.Instance | BindingFlags.NonPublic);
            _handler = Delegate.CreateDelegate(_event.EventHandlerType, this, method);
            _event.AddEventHandler(bindable, _handler);
        }

        protected override void OnDetachingFrom(BindableObject bindable)
        {
            _event?.RemoveEventHandler(bindable, _handler);
            _event = null;
            _handler = null;
            base.OnDetachingFrom(bindable);
        }

        void OnEventRaised(object sender, object eventArgs)
        {
            var command = Command;
            if (command == null)
            {
                return;
            }
            var parameter = CommandParameter ?? eventArgs;
            if (command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }
        }
    }
}
