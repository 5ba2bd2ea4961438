// Stand-in for Prism.Core / Prism.Forms (Prism.Mvvm: BindableBase, ViewModelLocator): not the real library.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace Prism.Mvvm
{
    /// <summary>
    /// Base for view models: raises PropertyChanged when SetProperty stores a new value.
    /// </summary>
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
            {
                return false;
            }
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Calls onChanged after storing a new value and before PropertyChanged is raised.
        /// </summary>
        protected virtual bool SetProperty<T>(ref T storage, T value, Action onChanged, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
            {
                return false;
            }
            storage = value;
            onChanged?.Invoke();
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            PropertyChanged?.Invoke(this, args);
        }
    }

    /// <summary>
    /// Attached property that gives a view its view model: the one registered with
    /// RegisterForNavigation&lt;TView, TViewModel&gt;, else Ns.Views.XPage → Ns.ViewModels.XPageViewModel
    /// in the view's assembly. The view model is resolved from the container with an
    /// INavigationService and an IPageDialogService bound to the view's page.
    /// </summary>
    public static class ViewModelLocator
    {
        public static readonly BindableProperty AutowireViewModelProperty =
            BindableProperty.CreateAttached("AutowireViewModel", typeof(bool?), typeof(ViewModelLocator), null,
                propertyChanged: OnAutowireViewModelChanged);

        public static bool? GetAutowireViewModel(BindableObject bindable)
        {
            return (bool?)bindable.GetValue(AutowireViewModelProperty);
        }

        public static void SetAutowireViewModel(BindableObject bindable, bool? value)
        {
            bindable.SetValue(AutowireViewModelProperty, value);
        }

        static void OnAutowireViewModelChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue is bool wire && wire)
            {
                Autowire(bindable);
            }
        }

        /// <summary>
        /// The naming rule: the namespace part ".Views" becomes ".ViewModels", and "ViewModel" is
        /// appended to the type name ("Model" when the name already ends in "View").
        /// </summary>
        public static Type DefaultViewModelTypeFor(Type viewType)
        {
            var ns = viewType.Namespace ?? string.Empty;
            string vmNamespace;
            if (ns.EndsWith(".Views", StringComparison.Ordinal))
            {
                vmNamespace = ns.Substring(0, ns.Length - ".Views".Length) + ".ViewModels";
            }
            else if (ns.Contains(".Views."))
            {
                vmNamespace = ns.Replace(".Views.", ".ViewModels.");
            }
            else if (ns == "Views")
            {
                vmNamespace = "ViewModels";
            }
            else
            {
                return null;
            }
            var suffix = viewType.Name.EndsWith("View", StringComparison.Ordinal) ? "Model" : "ViewModel";
            return viewType.Assembly.GetType(vmNamespace + "." + viewType.Name + suffix);
        }

        static void Autowire(BindableObject view)
        {
            var container = ContainerLocator.Current;
            var vmType = container.GetViewModelType(view.GetType()) ?? DefaultViewModelTypeFor(view.GetType());
            if (vmType == null)
            {
                // Pages outside a Views namespace (NavigationPage, TabbedPage…) have no view model
                // by the naming rule; only a Views page without its view model is reported.
                if ((view.GetType().Namespace ?? string.Empty).Split('.').Contains("Views"))
                {
                    Console.Error.WriteLine($"[Prism] ViewModelLocator: no view model found for {view.GetType().FullName}");
                }
                return;
            }
            var element = view as Element;
            var navigation = element != null ? PageNavigationService.For(container, element) : new PageNavigationService(container);
            var dialogs = new PageDialogService(element);
            view.BindingContext = container.Resolve(vmType,
                (typeof(INavigationService), navigation),
                (typeof(IPageDialogService), dialogs));
        }
    }
}
