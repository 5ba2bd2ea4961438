// Stand-in for Xamarin.Forms.Platform.Android's FormsAppCompatActivity: not the real Android
// platform. It keeps the loaded Application and plays the renderers' part in the page lifecycle:
// the page on screen gets Appearing, the page leaving it Disappearing.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Android.OS;
using AndroidX.AppCompat.App;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : AppCompatActivity
    {
        static PageLifecycle _lifecycle;

        Application _application;

        public static int TabLayoutResource { get; set; }

        public static int ToolbarResource { get; set; }

        /// <summary>
        /// The page on screen: the top modal page, else the main page, followed down through
        /// navigation, tabbed and flyout pages. Null before LoadApplication.
        /// </summary>
        public static Page CurrentPage => _lifecycle?.CurrentPage;

        /// <summary>
        /// Raised (on the main looper) each time another page comes on screen.
        /// </summary>
        public static event Action<Page> PageShown;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// Starts the application (OnStart) and shows its main page.
        /// </summary>
        protected void LoadApplication(Application application)
        {
            _application = application ?? throw new ArgumentNullException(nameof(application));
            Application.Current = application;
            Send(application, "SendStart");
            _lifecycle?.Detach();
            _lifecycle = new PageLifecycle(application, page => PageShown?.Invoke(page));
        }

        protected override void OnRestart()
        {
            base.OnRestart();
            if (_application != null)
            {
                Send(_application, "SendResume");
            }
        }

        protected override void OnStop()
        {
            if (_application != null)
            {
                Send(_application, "SendSleep");
            }
            base.OnStop();
        }

        /// <summary>
        /// Back goes to the top modal page, else the main page (a navigation page pops); when no
        /// page takes it, a modal page is popped or the activity finishes.
        /// </summary>
        public override void OnBackPressed()
        {
            var mainPage = _application?.MainPage;
            if (mainPage == null)
            {
                base.OnBackPressed();
                return;
            }
            var modals = _application.NavigationProxy.ModalStack;
            if (modals.Count > 0)
            {
                if (!modals[modals.Count - 1].SendBackButtonPressed())
                {
                    mainPage.Navigation.PopModalAsync();
                }
                return;
            }
            if (!mainPage.SendBackButtonPressed())
            {
                base.OnBackPressed();
            }
        }

        static void Send(Application application, string method)
        {
            var send = typeof(Application).GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            try
            {
                send.Invoke(application, null);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }

    /// <summary>
    /// Watches the application's main page, modal stack and the containers on screen, and sends
    /// Disappearing to pages that leave the screen and Appearing to those that come on it.
    /// </summary>
    sealed class PageLifecycle
    {
        readonly Application _application;
        readonly Action<Page> _shown;
        List<Page> _onScreen = new List<Page>();

        public PageLifecycle(Application application, Action<Page> shown)
        {
            _application = application;
            _shown = shown;
            _application.PropertyChanged += OnApplicationPropertyChanged;
            _application.ModalPushed += OnModalChanged;
            _application.ModalPopped += OnModalChanged;
            Update();
        }

        public Page CurrentPage => _onScreen.LastOrDefault();

        public void Detach()
        {
            _application.PropertyChanged -= OnApplicationPropertyChanged;
            _application.ModalPushed -= OnModalChanged;
            _application.ModalPopped -= OnModalChanged;
            foreach (var page in _onScreen)
            {
                Watch(page, false);
            }
        }

        void OnApplicationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Application.MainPage))
            {
                Update();
            }
        }

        void OnModalChanged(object sender, EventArgs e) => Update();

        void OnNavigationChanged(object sender, NavigationEventArgs e) => Update();

        void OnCurrentPageChanged(object sender, EventArgs e) => Update();

        void OnFlyoutPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(FlyoutPage.Detail))
            {
                Update();
            }
        }

        void Update()
        {
            var chain = new List<Page>();
            var modals = _application.NavigationProxy.ModalStack;
            var shown = modals.Count > 0 ? modals[modals.Count - 1] : _application.MainPage;
            while (shown != null)
            {
                chain.Add(shown);
                shown = shown is NavigationPage navigation ? navigation.CurrentPage
                    : shown is MultiPage<Page> multi ? multi.CurrentPage
                    : shown is FlyoutPage flyout ? flyout.Detail
                    : null;
            }
            var previous = _onScreen;
            _onScreen = chain;
            foreach (var leaving in Enumerable.Reverse(previous).Where(p => !chain.Contains(p)))
            {
                Watch(leaving, false);
                ((IPageController)leaving).SendDisappearing();
            }
            var coming = chain.Where(p => !previous.Contains(p)).ToList();
            foreach (var page in coming)
            {
                Watch(page, true);
                page.IsPlatformEnabled = true;
            }
            // A handler may navigate again; pages that left meanwhile get no Appearing.
            foreach (var page in coming.Where(p => _onScreen.Contains(p)))
            {
                ((IPageController)page).SendAppearing();
            }
            if (_onScreen == chain && chain.Count > 0 && chain[chain.Count - 1] != previous.LastOrDefault())
            {
                _shown(chain[chain.Count - 1]);
            }
        }

        void Watch(Page page, bool on)
        {
            switch (page)
            {
                case NavigationPage navigation when on:
                    navigation.Pushed += OnNavigationChanged;
                    navigation.Popped += OnNavigationChanged;
                    navigation.PoppedToRoot += OnNavigationChanged;
                    break;
                case NavigationPage navigation:
                    navigation.Pushed -= OnNavigationChanged;
                    navigation.Popped -= OnNavigationChanged;
                    navigation.PoppedToRoot -= OnNavigationChanged;
                    break;
                case MultiPage<Page> multi when on:
                    multi.CurrentPageChanged += OnCurrentPageChanged;
                    break;
                case MultiPage<Page> multi:
                    multi.CurrentPageChanged -= OnCurrentPageChanged;
                    break;
                case FlyoutPage flyout when on:
                    flyout.PropertyChanged += OnFlyoutPropertyChanged;
                    break;
                case FlyoutPage flyout:
                    flyout.PropertyChanged -= OnFlyoutPropertyChanged;
                    break;
            }
        }
    }
}
