// Stand-in for Prism.Forms (Prism.Common.PageUtilities: page lifecycle calls): not the real library.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Prism.Mvvm;
using Prism.Navigation;
using Xamarin.Forms;

namespace Prism.Common
{
    /// <summary>
    /// Calls a lifecycle interface on a page and on its view model, and finds the pages a
    /// navigation touches.
    /// </summary>
    public static class PageUtilities
    {
        static readonly ConditionalWeakTable<TabbedPage, TabState> _tabs = new ConditionalWeakTable<TabbedPage, TabState>();
        static readonly ConditionalWeakTable<NavigationPage, object> _watched = new ConditionalWeakTable<NavigationPage, object>();
        static readonly ConditionalWeakTable<Page, object> _servicePops = new ConditionalWeakTable<Page, object>();

        sealed class TabState
        {
            public Page Active;
        }

        public static void InvokeViewAndViewModelAction<T>(object view, Action<T> action) where T : class
        {
            if (view is T viewTarget)
            {
                action(viewTarget);
            }
            if (view is BindableObject bindable && bindable.BindingContext is T modelTarget && !ReferenceEquals(modelTarget, view))
            {
                action(modelTarget);
            }
        }

        public static async Task InvokeViewAndViewModelActionAsync<T>(object view, Func<T, Task> action) where T : class
        {
            if (view is T viewTarget)
            {
                await action(viewTarget);
            }
            if (view is BindableObject bindable && bindable.BindingContext is T modelTarget && !ReferenceEquals(modelTarget, view))
            {
                await action(modelTarget);
            }
        }

        /// <summary>
        /// The page and the pages it shows: the selected tab of a TabbedPage, the top page of a
        /// NavigationPage, the detail of a FlyoutPage.
        /// </summary>
        public static List<Page> ShownPages(Page page)
        {
            var pages = new List<Page>();
            while (page != null)
            {
                pages.Add(page);
                if (page is NavigationPage navigationPage)
                {
                    page = navigationPage.CurrentPage;
                }
                else if (page is TabbedPage tabbedPage)
                {
                    page = tabbedPage.CurrentPage;
                }
                else if (page is FlyoutPage flyoutPage)
                {
                    page = flyoutPage.Detail;
                }
                else
                {
                    page = null;
                }
            }
            return pages;
        }

        /// <summary>
        /// Every page held by the page: all tabs, the whole navigation stack, flyout and detail.
        /// </summary>
        public static List<Page> AllPages(Page page)
        {
            var pages = new List<Page>();
            if (page == null)
            {
                return pages;
            }
            pages.Add(page);
            if (page is NavigationPage navigationPage)
            {
                foreach (var child in navigationPage.Navigation.NavigationStack.Reverse())
                {
                    pages.AddRange(AllPages(child));
                }
            }
            else if (page is TabbedPage tabbedPage)
            {
                foreach (var child in tabbedPage.Children)
                {
                    pages.AddRange(AllPages(child));
                }
            }
            else if (page is FlyoutPage flyoutPage)
            {
                pages.AddRange(AllPages(flyoutPage.Flyout));
                pages.AddRange(AllPages(flyoutPage.Detail));
            }
            return pages;
        }

        /// <summary>
        /// The page the user sees: the top modal page, else the main page, followed down through
        /// navigation, tabbed and flyout pages.
        /// </summary>
        public static Page GetCurrentPage(Application application)
        {
            var main = application?.MainPage;
            if (main == null)
            {
                return null;
            }
            var modal = main.Navigation.ModalStack.LastOrDefault();
            return ShownPages(modal ?? main).Last();
        }

        public static NavigationPage FindNavigationPage(Element element)
        {
            while (element != null)
            {
                if (element is NavigationPage navigationPage)
                {
                    return navigationPage;
                }
                element = element.Parent;
            }
            return null;
        }

        public static Page FindPage(Element element)
        {
            while (element != null && !(element is Page))
            {
                element = element.Parent;
            }
            return (Page)element;
        }

        public static bool IsShown(Element element)
        {
            while (element != null)
            {
                if (element is Application)
                {
                    return true;
                }
                element = element.Parent;
            }
            return false;
        }

        /// <summary>
        /// Gives the page (and the pages it holds) a view model when AutowireViewModel was left
        /// unset, and makes a TabbedPage keep IActiveAware in step with its selected tab.
        /// </summary>
        public static void ConfigurePage(Page page)
        {
            if (ViewModelLocator.GetAutowireViewModel(page) == null)
            {
                ViewModelLocator.SetAutowireViewModel(page, true);
            }
            if (page is TabbedPage tabbedPage)
            {
                foreach (var child in tabbedPage.Children)
                {
                    ConfigurePage(child);
                }
                if (!_tabs.TryGetValue(tabbedPage, out _))
                {
                    _tabs.Add(tabbedPage, new TabState());
                    tabbedPage.CurrentPageChanged += OnCurrentTabChanged;
                }
            }
            else if (page is NavigationPage navigationPage)
            {
                foreach (var child in navigationPage.Navigation.NavigationStack)
                {
                    ConfigurePage(child);
                }
                if (!_watched.TryGetValue(navigationPage, out _))
                {
                    _watched.Add(navigationPage, new object());
                    navigationPage.Popped += OnPopped;
                }
            }
        }

        /// <summary>
        /// A page the navigation service pops itself; any other pop is the device's Back key.
        /// </summary>
        internal static void MarkServicePop(Page page)
        {
            _servicePops.AddOrUpdate(page, new object());
        }

        /// <summary>
        /// The Back key popped a page: it gets OnNavigatedFrom and is destroyed, and the page shown
        /// again gets OnNavigatedTo, both with NavigationMode.Back.
        /// </summary>
        static void OnPopped(object sender, NavigationEventArgs e)
        {
            if (_servicePops.Remove(e.Page))
            {
                return;
            }
            var parameters = NavigationParameters.CopyOf(null, NavigationMode.Back);
            OnNavigatedFrom(ShownPages(e.Page), parameters);
            DestroyPage(e.Page);
            OnNavigatedTo(ShownPages(((NavigationPage)sender).CurrentPage), parameters);
        }

        /// <summary>
        /// Marks the selected tab active (and the previous one inactive).
        /// </summary>
        public static void ActivateTab(TabbedPage tabbedPage)
        {
            if (!_tabs.TryGetValue(tabbedPage, out var state))
            {
                return;
            }
            var current = tabbedPage.CurrentPage;
            if (ReferenceEquals(state.Active, current))
            {
                SetActive(current, true);
                return;
            }
            var previous = state.Active;
            state.Active = current;
            if (previous != null)
            {
                SetActive(previous, false);
            }
            if (current != null)
            {
                SetActive(current, true);
            }
        }

        static void OnCurrentTabChanged(object sender, EventArgs e)
        {
            ActivateTab((TabbedPage)sender);
        }

        static void SetActive(Page page, bool active)
        {
            foreach (var shown in ShownPages(page))
            {
                InvokeViewAndViewModelAction<IActiveAware>(shown, aware => aware.IsActive = active);
            }
        }

        public static async Task OnInitializedAsync(Page page, INavigationParameters parameters)
        {
            InvokeViewAndViewModelAction<IInitialize>(page, target => target.Initialize(parameters));
            await InvokeViewAndViewModelActionAsync<IInitializeAsync>(page, target => target.InitializeAsync(parameters));
            if (page is TabbedPage tabbedPage)
            {
                foreach (var child in tabbedPage.Children)
                {
                    await OnInitializedAsync(child, parameters);
                }
            }
        }

        public static void OnNavigatedFrom(IEnumerable<Page> pages, INavigationParameters parameters)
        {
            foreach (var page in pages)
            {
                // A page pushed over a TabbedPage (still shown under it) makes its selected tab inactive.
                if (page is TabbedPage tabbedPage && IsShown(tabbedPage) && _tabs.TryGetValue(tabbedPage, out var state) && state.Active != null)
                {
                    SetActive(state.Active, false);
                }
                InvokeViewAndViewModelAction<INavigatedAware>(page, target => target.OnNavigatedFrom(parameters));
            }
        }

        public static void OnNavigatedTo(IEnumerable<Page> pages, INavigationParameters parameters)
        {
            foreach (var page in pages)
            {
                // A TabbedPage shown again makes its selected tab active again.
                if (page is TabbedPage tabbedPage)
                {
                    ActivateTab(tabbedPage);
                }
                InvokeViewAndViewModelAction<INavigatedAware>(page, target => target.OnNavigatedTo(parameters));
            }
        }

        /// <summary>
        /// Calls IDestructible on the page and every page it holds, innermost first.
        /// </summary>
        public static void DestroyPage(Page page)
        {
            var pages = AllPages(page);
            pages.Reverse();
            foreach (var held in pages)
            {
                if (held is TabbedPage tabbedPage && _tabs.TryGetValue(tabbedPage, out _))
                {
                    tabbedPage.CurrentPageChanged -= OnCurrentTabChanged;
                    _tabs.Remove(tabbedPage);
                }
                InvokeViewAndViewModelAction<IDestructible>(held, target => target.Destroy());
            }
        }
    }
}

namespace Prism.Logging
{
    /// <summary>
    /// Where the stand-in reports navigation and resolution failures: standard error, so runs
    /// show them.
    /// </summary>
    public static class ConsoleErrorLogger
    {
        public static void Error(string operation, Exception exception)
        {
            Console.Error.WriteLine("[Prism] " + operation + " failed: " + exception);
        }
    }
}

namespace Prism.AppModel
{
    /// <summary>
    /// Implemented by a page or view model that wants to hear when the app sleeps and resumes.
    /// </summary>
    public interface IApplicationLifecycleAware
    {
        void OnResume();

        void OnSleep();
    }
}
