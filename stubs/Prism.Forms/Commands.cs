// Stand-in for Prism.Core (Prism.Commands.DelegateCommand): not the real library.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Input;

namespace Prism.Commands
{
    /// <summary>
    /// ICommand over an Action and an optional Func&lt;bool&gt;; CanExecuteChanged is raised by
    /// RaiseCanExecuteChanged and whenever an observed property changes.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        /// <summary>
        /// This stub has no generic DelegateCommand&lt;T&gt;, no ObservesCanExecute and no
        /// IsActive, unlike Prism. Only parameterless commands, an optional can-execute function
        /// and ObservesProperty are available.
        /// </summary>
        readonly Action _execute;
        readonly Func<bool> _canExecute;
        readonly List<PropertyObserver> _observers = new List<PropertyObserver>();

        public event EventHandler CanExecuteChanged;

        public DelegateCommand(Action executeMethod) : this(executeMethod, () => true)
        {
        }

        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
        {
            _execute = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
            _canExecute = canExecuteMethod ?? throw new ArgumentNullException(nameof(canExecuteMethod));
        }

        public void Execute()
        {
            _execute();
        }

        public bool CanExecute()
        {
            return _canExecute();
        }

        void ICommand.Execute(object parameter)
        {
            Execute();
        }

        bool ICommand.CanExecute(object parameter)
        {
            return CanExecute();
        }

        public void RaiseCanExecuteChanged()
        {
            // Handlers run on the calling thread here. Prism's DelegateCommand posts the event to
            // the SynchronizationContext captured when the command was made, when it is raised
            // from a different context.
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raises CanExecuteChanged whenever the property named by the expression changes, e.g.
        /// () => Quantidade or () => Pedido.Cliente.
        /// </summary>
        public DelegateCommand ObservesProperty<T>(Expression<Func<T>> propertyExpression)
        {
            // Observing the same property twice adds a second observer here, so each change raises
            // CanExecuteChanged twice. Prism throws an ArgumentException for a property that is
            // already being observed.
            _observers.Add(PropertyObserver.Observe(propertyExpression.Body, RaiseCanExecuteChanged));
            return this;
        }
    }

    /// <summary>
    /// Follows a chain of properties (a.B.C) through INotifyPropertyChanged, re-hooking the inner
    /// objects when an outer property changes.
    /// </summary>
    sealed class PropertyObserver
    {
        readonly string _name;
        readonly PropertyInfo _property;
        readonly PropertyObserver _next;
        readonly Action _onChanged;
        INotifyPropertyChanged _source;

        PropertyObserver(PropertyInfo property, PropertyObserver next, Action onChanged)
        {
            _property = property;
            _name = property.Name;
            _next = next;
            _onChanged = onChanged;
        }

        public static PropertyObserver Observe(Expression body, Action onChanged)
        {
            var members = new Stack<PropertyInfo>();
            var current = body;
            while (current is MemberExpression member)
            {
                if (!(member.Member is PropertyInfo property))
                {
                    throw new NotSupportedException("ObservesProperty needs a property: " + member.Member.Name);
                }
                members.Push(property);
                current = member.Expression;
            }
            if (members.Count == 0)
            {
                throw new NotSupportedException("ObservesProperty needs a property expression such as () => Name");
            }
            object root;
            if (current is ConstantExpression constant)
            {
                root = constant.Value;
            }
            else
            {
                root = Expression.Lambda(current).Compile().DynamicInvoke();
            }
            var chain = new List<PropertyInfo>(members);
            PropertyObserver next = null;
            for (int i = chain.Count - 1; i >= 0; i--)
            {
                next = new PropertyObserver(chain[i], next, onChanged);
            }
            next.Attach(root);
            return next;
        }

        void Attach(object source)
        {
            if (_source != null)
            {
                _source.PropertyChanged -= OnSourceChanged;
            }
            _source = source as INotifyPropertyChanged;
            if (_source != null)
            {
                _source.PropertyChanged += OnSourceChanged;
            }
            _next?.Attach(source == null ? null : _property.GetValue(source));
        }

        void OnSourceChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == _name)
            {
                _next?.Attach(_property.GetValue(sender));
                _onChanged();
            }
        }
    }
}
