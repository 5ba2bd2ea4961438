// Stand-in for Rg.Plugins.Popup: not the real library. Popups are pages kept on a stack over
// the app's pages: a push sends the page Appearing, a pop sends it Disappearing, each through
// Xamarin.Forms.IPageController; the Android part takes the back button.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Droid.Services;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup
{
    /// <summary>
    /// The Android entry points.
    /// </summary>
    public static class Popup
    {
        public static Android.Content.Context Context { get; private set; }

        public static bool IsInitialized { get; private set; }

        public static void Init(Android.Content.Context context, Android.OS.Bundle bundle)
        {
            Context = context ?? throw new ArgumentNullException(nameof(context));
            IsInitialized = true;
        }

        /// <summary>
        /// While a popup is showing, the back press goes to the top popup (its OnBackButtonPressed),
        /// which is closed unless that returns true, and the result is true. Otherwise the handler
        /// runs (the activity's own back handling) and the result is false.
        /// </summary>
        public static bool SendBackPressed(Action backPressedHandler = null)
        {
            var stack = PopupNavigation.Instance.PopupStack;
            if (stack.Count > 0)
            {
                if (!stack[stack.Count - 1].SendBackButtonPressed())
                {
                    PopupNavigation.Instance.PopAsync();
                }
                return true;
            }
            backPressedHandler?.Invoke();
            return false;
        }
    }
}

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty =
            BindableProperty.Create(nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);

        public bool CloseWhenBackgroundIsClicked
        {
            get => (bool)GetValue(CloseWhenBackgroundIsClickedProperty);
            set => SetValue(CloseWhenBackgroundIsClickedProperty, value);
        }

        public event EventHandler BackgroundClicked;

        /// <summary>
        /// A tap outside the popup's content: raises BackgroundClicked, then closes the popup when
        /// CloseWhenBackgroundIsClicked is set and it is the top popup.
        /// </summary>
        public async Task SendBackgroundClick()
        {
            BackgroundClicked?.Invoke(this, EventArgs.Empty);
            if (CloseWhenBackgroundIsClicked && PopupNavigation.Instance.PopupStack.Count > 0
                && ReferenceEquals(PopupNavigation.Instance.PopupStack[PopupNavigation.Instance.PopupStack.Count - 1], this))
            {
                await PopupNavigation.Instance.PopAsync();
            }
        }
    }
}

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }

        Task PushAsync(PopupPage page, bool animate = true);

        Task PopAsync(bool animate = true);
    }

    /// <summary>
    /// Shows and hides popup pages on the platform.
    /// </summary>
    public interface IPopupPlatform
    {
        Task AddAsync(PopupPage page);

        Task RemoveAsync(PopupPage page);
    }
}

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        static IPopupNavigation _instance;
        static readonly object _sync = new object();

        public static IPopupNavigation Instance
        {
            get
            {
                lock (_sync)
                {
                    return _instance ?? (_instance = new PopupNavigationImpl(new PopupPlatformDroid()));
                }
            }
        }

        [Obsolete("Use PopupNavigation.Instance.PopAsync")]
        public static Task PopAsync(bool animate = true)
        {
            return Instance.PopAsync(animate);
        }
    }

    /// <summary>
    /// The popup stack. Closing with no popup open fails with InvalidOperationException.
    /// </summary>
    public class PopupNavigationImpl : IPopupNavigation
    {
        readonly IPopupPlatform _platform;
        readonly List<PopupPage> _stack = new List<PopupPage>();

        public PopupNavigationImpl(IPopupPlatform platform)
        {
            _platform = platform;
        }

        public IReadOnlyList<PopupPage> PopupStack
        {
            get
            {
                lock (_stack)
                {
                    return _stack.ToArray();
                }
            }
        }

        public async Task PushAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
            {
                throw new ArgumentNullException(nameof(page));
            }
            lock (_stack)
            {
                if (_stack.Contains(page))
                {
                    throw new InvalidOperationException("This popup is already showing");
                }
                _stack.Add(page);
            }
            await _platform.AddAsync(page);
        }

        public async Task PopAsync(bool animate = true)
        {
            PopupPage page;
            lock (_stack)
            {
                if (_stack.Count == 0)
                {
                    throw new InvalidOperationException("No popup is showing");
                }
                page = _stack[_stack.Count - 1];
                _stack.RemoveAt(_stack.Count - 1);
            }
            await _platform.RemoveAsync(page);
        }
    }
}

namespace Rg.Plugins.Popup.Droid.Services
{
    /// <summary>
    /// The Android side of popups: a shown popup gets Appearing, a closed one Disappearing.
    /// </summary>
    public class PopupPlatformDroid : IPopupPlatform
    {
        public Task AddAsync(PopupPage page)
        {
            // On the phone a shown popup has a renderer, which enables the platform for it: its
            // DisplayAlert calls then reach the screen.
            page.IsPlatformEnabled = true;
            ((IPageController)page).SendAppearing();
            return Task.CompletedTask;
        }

        public Task RemoveAsync(PopupPage page)
        {
            ((IPageController)page).SendDisappearing();
            return Task.CompletedTask;
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtension
    {
        /// <summary>
        /// navigation.PushPopupAsync(page): shows the popup over the pages of that navigation.
        /// </summary>
        public static Task PushPopupAsync(this INavigation navigation, PopupPage page, bool animate = true)
        {
            return PopupNavigation.Instance.PushAsync(page, animate);
        }

        public static Task PopPopupAsync(this INavigation navigation, bool animate = true)
        {
            return PopupNavigation.Instance.PopAsync(animate);
        }
    }
}
