/*
 * Wraps the stock Xamarin.Forms search bar and delays its search. Typing sets SearchText, whose
 * change handler mirrors the text into the inner bar and restarts a one-shot timer. The timer
 * fires on a worker thread and hands Pesquisar to the main thread, while the search key calls
 * Pesquisar directly. Pesquisar stops the timer first, so a search-key press cancels the pending
 * timed run.
 */
using System;
using System.Timers;
using System.Windows.Input;
using Xamarin.Forms;

namespace VelmeLia.Controls.SearchBar
{
    /// <summary>
    /// Search field of the pickers: the text, typed or set through SearchText, runs
    /// OnSearchCommand once it has rested for TimeSearchDelay milliseconds, or at once on the
    /// keyboard's search key.
    /// </summary>
    public class SearchBar : ContentView
    {
        public static readonly BindableProperty OnSearchCommandProperty = BindableProperty.Create(nameof(OnSearchCommand), typeof(ICommand), typeof(SearchBar), null);

        public ICommand OnSearchCommand
        {
            get { return (ICommand)GetValue(OnSearchCommandProperty); }
            set { SetValue(OnSearchCommandProperty, value); }
        }

        public static readonly BindableProperty SearchTextProperty = BindableProperty.Create(nameof(SearchText), typeof(string), typeof(SearchBar), null, BindingMode.TwoWay, null, SearchTextChanged);

        public string SearchText
        {
            get { return (string)GetValue(SearchTextProperty); }
            set { SetValue(SearchTextProperty, value); }
        }

        public static readonly BindableProperty TimeSearchDelayProperty = BindableProperty.Create(nameof(TimeSearchDelay), typeof(int), typeof(SearchBar), 500);

        public int TimeSearchDelay
        {
            get { return (int)GetValue(TimeSearchDelayProperty); }
            set { SetValue(TimeSearchDelayProperty, value); }
        }

        public static readonly BindableProperty SearchPlaceholderProperty = BindableProperty.Create(nameof(SearchPlaceholder), typeof(string), typeof(SearchBar), null, BindingMode.OneWay, null, SearchPlaceholderChanged);

        public string SearchPlaceholder
        {
            get { return (string)GetValue(SearchPlaceholderProperty); }
            set { SetValue(SearchPlaceholderProperty, value); }
        }

        private readonly Xamarin.Forms.SearchBar _searchBar;
        /// <summary>
        /// AutoReset off makes each Start fire only once; left on, the command would run again on
        /// every interval.
        /// </summary>
        private readonly Timer _timer = new Timer { AutoReset = false };

        public SearchBar()
        {
            _searchBar = new Xamarin.Forms.SearchBar();
            // Setting SearchText here feeds back into SearchTextChanged, which writes the same
            // text to the inner bar; a bindable property raises no change for an equal value, so
            // the loop stops there.
            _searchBar.TextChanged += (sender, e) => SearchText = e.NewTextValue;
            _searchBar.SearchButtonPressed += (sender, e) => Pesquisar();
            _timer.Elapsed += (sender, e) => Device.BeginInvokeOnMainThread(Pesquisar);
            Content = _searchBar;
        }

        /// <summary>
        /// Shows the new text and starts the wait again, so the search runs once typing pauses.
        /// </summary>
        private static void SearchTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var searchBar = (SearchBar)bindable;
            searchBar._searchBar.Text = (string)newValue;
            // Stopping and restarting resets the countdown, so typing "a" and then "ab" within 500
            // ms yields one search, for "ab".
            searchBar._timer.Stop();
            // Timer.Interval must be above zero, so a TimeSearchDelay of 0 or below becomes 1 ms
            // instead of throwing ArgumentException.
            searchBar._timer.Interval = Math.Max(1, searchBar.TimeSearchDelay);
            searchBar._timer.Start();
        }

        private static void SearchPlaceholderChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((SearchBar)bindable)._searchBar.Placeholder = (string)newValue;
        }

        private void Pesquisar()
        {
            _timer.Stop();
            // CanExecute is asked with the same text that the command will receive.
            if (OnSearchCommand != null && OnSearchCommand.CanExecute(SearchText))
            {
                OnSearchCommand.Execute(SearchText);
            }
        }
    }
}
