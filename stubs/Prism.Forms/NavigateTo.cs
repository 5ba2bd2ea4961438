// Stand-in for Prism.Forms (Prism.Navigation.Xaml.NavigateToExtension): not the real library.
using System;
using System.Windows.Input;
using Prism.Common;
using Prism.Ioc;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Prism.Navigation.Xaml
{
    /// <summary>
    /// {prism:NavigateTo Name=CadastroClientePage}: a command that navigates, relative to the page
    /// the element sits on, to the named page. The command parameter, when it is navigation
    /// parameters, goes along. It cannot run again while its navigation is under way.
    /// </summary>
    [ContentProperty(nameof(Name))]
    public class NavigateToExtension : IMarkupExtension<ICommand>, ICommand
    {
        Element _target;
        object _root;
        bool _navigating;

        public string Name { get; set; }

        public event EventHandler CanExecuteChanged;

        public ICommand ProvideValue(IServiceProvider serviceProvider)
        {
            var target = serviceProvider?.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;
            _target = target?.TargetObject as Element;
            var root = serviceProvider?.GetService(typeof(IRootObjectProvider)) as IRootObjectProvider;
            _root = root?.RootObject;
            return this;
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return ProvideValue(serviceProvider);
        }

        public bool CanExecute(object parameter)
        {
            return !_navigating;
        }

        public async void Execute(object parameter)
        {
            var page = PageUtilities.FindPage(_target) ?? _root as Page;
            if (page == null)
            {
                Console.Error.WriteLine("[Prism] NavigateTo " + Name + ": the element is on no page");
                return;
            }
            _navigating = true;
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            try
            {
                var navigation = PageNavigationService.For(ContainerLocator.Current, page);
                await navigation.NavigateAsync(Name, parameter as INavigationParameters);
            }
            finally
            {
                _navigating = false;
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
