// Stand-in for Prism.Forms (Prism.Navigation.PageNavigationService): not the real library.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using DryIoc;
using Prism.Common;
using Prism.Ioc;
using Prism.Logging;
using Xamarin.Forms;

namespace Prism.Navigation
{
    /// <summary>
    /// Navigation by registered page names. "/NavigationPage/WelcomePage" (absolute) replaces
    /// Application.Current.MainPage; "LoginPage" (relative) pushes onto the NavigationPage that
    /// holds this service's page. A service made by the container without a page works from the
    /// page on screen. Failures come back as a result with Success false, and are written to
    /// standard error.
    /// </summary>
    public class PageNavigationService : INavigationService
    {
        static readonly ConditionalWeakTable<Element, PageNavigationService> _bound = new ConditionalWeakTable<Element, PageNavigationService>();

        readonly IContainerProvider _container;
        readonly Element _element;

        public PageNavigationService(IContainerProvider container)
        {
            _container = container;
        }

        PageNavigationService(IContainerProvider container, Element element)
        {
            _container = container;
            _element = element;
        }

        /// <summary>
        /// The service bound to the page that holds the element (one per element).
        /// </summary>
        internal static PageNavigationService For(IContainerProvider container, Element element)
        {
            lock (_bound)
            {
                if (!_bound.TryGetValue(element, out var service))
                {
                    service = new PageNavigationService(container, element);
                    _bound.Add(element, service);
                }
                return service;
            }
        }

        /// <summary>
        /// The page this service navigates from; null for a service that follows the screen.
        /// </summary>
        public Page Page => _element == null ? null : PageUtilities.FindPage(_element);

        public Task<INavigationResult> NavigateAsync(string name)
        {
            return NavigateAsync(name, null, null, true);
        }

        public Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters)
        {
            return NavigateAsync(name, parameters, null, true);
        }

        public async Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(name))
                {
                    throw new ArgumentException("The navigation name is empty", nameof(name));
                }
                var navigationParameters = NavigationParameters.CopyOf(parameters, NavigationMode.New);
                var segments = name.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToList();
                if (name.TrimStart().StartsWith("/", StringComparison.Ordinal) || Application.Current?.MainPage == null)
                {
                    await NavigateAbsoluteAsync(segments, navigationParameters);
                }
                else
                {
                    await NavigateRelativeAsync(segments, navigationParameters, useModalNavigation, animated);
                }
                return new NavigationResult { Success = true };
            }
            catch (Exception ex)
            {
                return Fail("NavigateAsync(\"" + name + "\")", ex);
            }
        }

        public Task<INavigationResult> GoBackAsync()
        {
            return GoBackAsync(null);
        }

        public async Task<INavigationResult> GoBackAsync(INavigationParameters parameters)
        {
            try
            {
                var navigationParameters = NavigationParameters.CopyOf(parameters, NavigationMode.Back);
                // The page being left is not asked for confirmation here, so the pop always goes
                // ahead, while Prism first asks an IConfirmNavigation page or view model and stops
                // the navigation with a failed result when it answers false.
                var context = ContextPage();
                var navigationPage = context as NavigationPage ?? PageUtilities.FindNavigationPage(context);
                Page popped;
                Page shown;
                if (navigationPage != null && navigationPage.Navigation.NavigationStack.Count > 1)
                {
                    popped = navigationPage.CurrentPage;
                    var left = PageUtilities.ShownPages(popped);
                    PageUtilities.MarkServicePop(popped);
                    await navigationPage.PopAsync(true);
                    PageUtilities.OnNavigatedFrom(left, navigationParameters);
                    PageUtilities.DestroyPage(popped);
                    shown = navigationPage.CurrentPage;
                }
                else
                {
                    var application = RequireApplication();
                    var modalStack = application.MainPage.Navigation.ModalStack;
                    if (modalStack.Count == 0)
                    {
                        throw new InvalidOperationException("There is no page to go back to from " + Describe(context));
                    }
                    var left = PageUtilities.ShownPages(modalStack.Last());
                    popped = await application.MainPage.Navigation.PopModalAsync(true);
                    PageUtilities.OnNavigatedFrom(left, navigationParameters);
                    PageUtilities.DestroyPage(popped);
                    shown = application.MainPage.Navigation.ModalStack.LastOrDefault() ?? application.MainPage;
                }
                PageUtilities.OnNavigatedTo(PageUtilities.ShownPages(shown), navigationParameters);
                return new NavigationResult { Success = true };
            }
            catch (Exception ex)
            {
                return Fail("GoBackAsync", ex);
            }
        }

        internal Task<INavigationResult> SelectTabAsync(string name, INavigationParameters parameters)
        {
            try
            {
                var navigationParameters = NavigationParameters.CopyOf(parameters, NavigationMode.New);
                Element element = ContextPage();
                while (element != null && !(element is TabbedPage))
                {
                    element = element.Parent;
                }
                if (!(element is TabbedPage tabbedPage))
                {
                    throw new InvalidOperationException("No TabbedPage holds " + Describe(ContextPage()));
                }
                var registered = Registry.GetPageType(name);
                var target = tabbedPage.Children.FirstOrDefault(child => IsTab(child, name, registered));
                if (target == null)
                {
                    throw new InvalidOperationException("The TabbedPage " + tabbedPage.GetType().Name + " has no tab named " + name);
                }
                var current = tabbedPage.CurrentPage;
                if (!ReferenceEquals(current, target))
                {
                    var left = PageUtilities.ShownPages(current);
                    tabbedPage.CurrentPage = target;
                    PageUtilities.OnNavigatedFrom(left, navigationParameters);
                    PageUtilities.OnNavigatedTo(PageUtilities.ShownPages(target), navigationParameters);
                }
                return Task.FromResult<INavigationResult>(new NavigationResult { Success = true });
            }
            catch (Exception ex)
            {
                return Task.FromResult(Fail("SelectTabAsync(\"" + name + "\")", ex));
            }
        }

        static bool IsTab(Page child, string name, Type registered)
        {
            var page = child is NavigationPage navigationPage ? navigationPage.RootPage : child;
            if (page == null)
            {
                return false;
            }
            return page.GetType().Name == name || (registered != null && page.GetType() == registered);
        }

        async Task NavigateAbsoluteAsync(List<string> segments, NavigationParameters parameters)
        {
            if (segments.Count == 0)
            {
                throw new ArgumentException("The absolute navigation path names no page");
            }
            var application = RequireApplication();
            Page root = null;
            NavigationPage navigationPage = null;
            var modals = new List<Page>();
            foreach (var segment in segments)
            {
                var page = CreatePage(segment);
                await PageUtilities.OnInitializedAsync(page, parameters);
                if (root == null)
                {
                    root = page;
                }
                else if (navigationPage != null && !(page is NavigationPage))
                {
                    await navigationPage.PushAsync(page, false);
                }
                else
                {
                    modals.Add(page);
                }
                if (page is NavigationPage pageAsNavigation)
                {
                    navigationPage = pageAsNavigation;
                }
            }

            var old = application.MainPage;
            var oldPages = new List<Page>();
            var left = new List<Page>();
            if (old != null)
            {
                oldPages.AddRange(old.Navigation.ModalStack.Reverse());
                oldPages.Add(old);
                left = PageUtilities.ShownPages(old.Navigation.ModalStack.LastOrDefault() ?? old);
                while (old.Navigation.ModalStack.Count > 0)
                {
                    await old.Navigation.PopModalAsync(false);
                }
            }
            application.MainPage = root;
            foreach (var modal in modals)
            {
                await root.Navigation.PushModalAsync(modal, false);
            }
            PageUtilities.OnNavigatedFrom(left, parameters);
            foreach (var oldPage in oldPages)
            {
                PageUtilities.DestroyPage(oldPage);
            }
            PageUtilities.OnNavigatedTo(PageUtilities.ShownPages(root), parameters);
            foreach (var modal in modals)
            {
                PageUtilities.OnNavigatedTo(PageUtilities.ShownPages(modal), parameters);
            }
        }

        async Task NavigateRelativeAsync(List<string> segments, NavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            // No IConfirmNavigation check runs on the page being left before each push, unlike
            // Prism, which returns a failed result without pushing when that page or its view
            // model refuses.
            var context = ContextPage();
            var navigationPage = context as NavigationPage ?? PageUtilities.FindNavigationPage(context);
            var modal = useModalNavigation == true || navigationPage == null;
            foreach (var segment in segments)
            {
                var page = CreatePage(segment);
                await PageUtilities.OnInitializedAsync(page, parameters);
                List<Page> left;
                if (modal || page is NavigationPage)
                {
                    var application = RequireApplication();
                    var top = application.MainPage.Navigation.ModalStack.LastOrDefault() ?? application.MainPage;
                    left = PageUtilities.ShownPages(top);
                    await application.MainPage.Navigation.PushModalAsync(page, animated);
                }
                else
                {
                    left = PageUtilities.ShownPages(navigationPage.CurrentPage);
                    await navigationPage.PushAsync(page, animated);
                }
                PageUtilities.OnNavigatedFrom(left, parameters);
                PageUtilities.OnNavigatedTo(PageUtilities.ShownPages(page), parameters);
                if (page is NavigationPage pushedNavigation)
                {
                    navigationPage = pushedNavigation;
                    modal = false;
                }
            }
        }

        Page CreatePage(string name)
        {
            var registry = Registry;
            var type = registry.GetPageType(name);
            if (type == null)
            {
                throw new NavigationException("No page is registered for navigation as '" + name + "': call RegisterForNavigation<" + name + ">()");
            }
            var page = (Page)registry.CreateView(type);
            PageUtilities.ConfigurePage(page);
            return page;
        }

        /// <summary>
        /// The page to navigate from: this service's page, or the page on screen.
        /// </summary>
        Page ContextPage()
        {
            if (_element != null)
            {
                var page = PageUtilities.FindPage(_element);
                if (page == null || !PageUtilities.IsShown(page))
                {
                    throw new InvalidOperationException(Describe(page ?? (object)_element) + " is not on the navigation stack (it was never pushed, or it was closed)");
                }
                return page;
            }
            var current = PageUtilities.GetCurrentPage(Application.Current);
            if (current == null)
            {
                throw new InvalidOperationException("No page is on screen: navigate to an absolute path such as /NavigationPage/WelcomePage first");
            }
            return current;
        }

        Container Registry
        {
            get
            {
                if (_container is Container container)
                {
                    return container;
                }
                // Prism's PageNavigationService resolves pages through the container abstraction
                // with any supported container, while this stub fails every navigation that needs
                // a page type unless the container is a DryIoc.Container.
                throw new InvalidOperationException("The navigation service needs the Prism container (DryIoc.Container)");
            }
        }

        static Application RequireApplication()
        {
            return Application.Current ?? throw new InvalidOperationException("No Xamarin.Forms Application has been created");
        }

        static string Describe(object page)
        {
            return page == null ? "(no page)" : page.GetType().FullName;
        }

        static INavigationResult Fail(string operation, Exception exception)
        {
            ConsoleErrorLogger.Error(operation, exception);
            return new NavigationResult { Success = false, Exception = exception };
        }
    }

    public class NavigationException : Exception
    {
        public NavigationException(string message) : base(message)
        {
        }
    }
}
