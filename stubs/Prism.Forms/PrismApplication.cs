// Stand-in for Prism.DryIoc.Forms (Prism.DryIoc.PrismApplication): not the real library.
using System.Collections.Generic;
using System.Linq;
using Prism.AppModel;
using Prism.Common;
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

        protected override void OnSleep()
        {
            base.OnSleep();
            foreach (var page in ShownPages())
            {
                PageUtilities.InvokeViewAndViewModelAction<IApplicationLifecycleAware>(page, aware => aware.OnSleep());
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            foreach (var page in ShownPages())
            {
                PageUtilities.InvokeViewAndViewModelAction<IApplicationLifecycleAware>(page, aware => aware.OnResume());
            }
        }

        List<Page> ShownPages()
        {
            var main = MainPage;
            if (main == null)
            {
                return new List<Page>();
            }
            return PageUtilities.ShownPages(main.Navigation.ModalStack.LastOrDefault() ?? main);
        }
    }
}
