/*
 * Swaps its Content between a loading view and a finished view, driven by IsLoading. Setting
 * IsLoading to true shows ContentLoading and starts OnLoadCommand. When that command ends,
 * IsLoading goes back to false, which shows ContentComplete. Only the ContentComplete and
 * IsLoading property-changed callbacks update Content; ContentLoading has none.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelmeLia.Controls
{
    [ContentProperty(nameof(ContentComplete))]
    public class LoadingView : ContentView
    {
        /// <summary>
        /// There is no change callback, so a new value set while loading is only shown at the next
        /// switch to true.
        /// </summary>
        public static readonly BindableProperty ContentLoadingProperty = BindableProperty.Create(nameof(ContentLoading), typeof(View), typeof(LoadingView), null, BindingMode.OneWay);

        public View ContentLoading
        {
            get { return (View)GetValue(ContentLoadingProperty); }
            set { SetValue(ContentLoadingProperty, value); }
        }

        public static readonly BindableProperty ContentCompleteProperty = BindableProperty.Create(nameof(ContentComplete), typeof(View), typeof(LoadingView), null, BindingMode.OneWay, null, ContentCompleteChanged);

        /// <summary>
        /// Content given while not loading shows at once; while loading it shows when loading ends.
        /// </summary>
        private static void ContentCompleteChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!((LoadingView)bindable).IsLoading)
            {
                ((LoadingView)bindable).Content = (View)newValue;
            }
        }

        public View ContentComplete
        {
            get { return (View)GetValue(ContentCompleteProperty); }
            set { SetValue(ContentCompleteProperty, value); }
        }

        public static readonly BindableProperty OnLoadCommandProperty = BindableProperty.Create(nameof(OnLoadCommand), typeof(ICommand), typeof(LoadingView), null, BindingMode.OneWay);

        public ICommand OnLoadCommand
        {
            get { return (ICommand)GetValue(OnLoadCommandProperty); }
            set { SetValue(OnLoadCommandProperty, value); }
        }

        /// <summary>
        /// Bindable callbacks fire only when the value actually changes. Setting true while already
        /// true does not rerun the command.
        /// </summary>
        public static readonly BindableProperty IsLoadingProperty = BindableProperty.Create(nameof(IsLoading), typeof(bool), typeof(LoadingView), false, BindingMode.OneWay, null, IsLoadingChanged);

        private static void IsLoadingChanged(BindableObject bindable, object oldValue, object newValue)
        {
            bool v = (bool)newValue;

            // _onLoading is not awaited here, so the callback returns at its first await while the
            // command keeps running.
            if (v)
            {
                ((LoadingView)bindable).Content = ((LoadingView)bindable).ContentLoading;
                ((LoadingView)bindable)._onLoading();
            }
            else
            {
                ((LoadingView)bindable).Content = ((LoadingView)bindable).ContentComplete;
            }
        }

        public bool IsLoading
        {
            get { return (bool)GetValue(IsLoadingProperty); }
            set { SetValue(IsLoadingProperty, value); }
        }
        public LoadingView()
        {
            // Properties are still at their defaults here, so the view starts empty until
            // ContentComplete is given or IsLoading changes.
            this.Content = ContentLoading;
        }

        /// <summary>
        /// Resets IsLoading only when the command exists and can execute, also when it fails;
        /// otherwise the view stays on the loading content.
        /// </summary>
        protected async Task _onLoading()
        {
            if (OnLoadCommand != null)
            {
                if (OnLoadCommand.CanExecute(null))
                {
                    try
                    {
                        // MvvmHelpers async commands are awaited directly, so IsLoading resets
                        // only after their work finishes.
                        if (OnLoadCommand is MvvmHelpers.Interfaces.IAsyncCommand asyncCommand)
                        {
                            await asyncCommand.ExecuteAsync();
                        }
                        else
                        {
                            // A plain ICommand is run on a thread-pool thread through Task.Run,
                            // and awaiting it waits for Execute to return.
                            await Task.Run(() =>
                            {
                                OnLoadCommand.Execute(null);
                            });
                        }
                    }
                    finally
                    {
                        // Setting false runs IsLoadingChanged, which swaps ContentComplete in.
                        IsLoading = false;
                    }
                }
            }            
        }
    }
}
