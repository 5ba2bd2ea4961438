// Stand-in for Prism.DryIoc.Forms (Prism.DryIoc.PrismApplication): not the real library.
using System.Collections.Generic;
using Prism.Ioc;
using Prism.Navigation;
using Xamarin.Forms;

namespace Prism.DryIoc
{
    /// <summary>
    /// The app base: the constructor builds the container, registers Prism's services, then the
    /// platform's (initializer) and the app's (RegisterTypes), and calls OnInitialized, where
    /// the app loads its XAML and navigates to its first page.
    /// </summary>
    public abstract class PrismApplication : Application
    {
        protected PrismApplication(IPlatformInitializer initializer = null)
        {
            var container = new global::DryIoc.Container();
            ContainerLocator.SetContainerExtension(container);
            Container = container;
            RegisterRequiredTypes(container);
            initializer?.RegisterTypes(container);
            RegisterTypes(container);
            NavigationService = container.Resolve<INavigationService>();
            OnInitialized();
        }

        public IContainerProvider Container { get; }

        /// <summary>
        /// Navigates from the page on screen (absolute paths replace the main page).
        /// </summary>
        protected INavigationService NavigationService { get; set; }

        protected virtual void RegisterRequiredTypes(IContainerRegistry containerRegistry)
        {
            global::DryIoc.Container.RegisterPrismTypes((global::DryIoc.Container)containerRegistry);
        }

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract void OnInitialized();
    }
}
