/*
 * A generic popup that lets the user search a list and pick one entry. The caller first calls
 * GetItem, then shows the popup and awaits the returned task. A tap completes the task with the
 * entry's Item, and the back button completes it with default(T). Typing restarts a one-second
 * timer, and when it elapses the full list is filtered on the main thread. The filter is a
 * case-insensitive match on Titulo or Descricao.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using VelmeLia.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using Xamarin.Essentials;
using Xamarin.Forms;


namespace VelmeLia.Dialogs
{
    public class PesquisarDialog<T> : PopupPage
    {
        TaskCompletionSource<T> _taskCompletionSource;

        SearchBar _search;

        List<Pesquisar<T>> _lista;

        ListView _listview;

        /// <summary>
        /// This is the debounce delay. Each keystroke restarts it, so filtering runs one second
        /// after the last change.
        /// </summary>
        Timer _timer = new Timer(1000);

        public PesquisarDialog(List<Pesquisar<T>> pesquisar)
        {
            // A background tap would close the popup without completing the task, so it is turned
            // off.
            this.CloseWhenBackgroundIsClicked = false;

            StackLayout stack = new StackLayout();

            ListView list = new ListView();
            list.ItemsSource = pesquisar;

            list.ItemTemplate = new DataTemplate(() =>
            {
                TextCell cell = new TextCell();
                cell.SetBinding(TextCell.TextProperty, "Titulo", BindingMode.OneTime);
                cell.SetBinding(TextCell.DetailProperty, "Descricao", BindingMode.OneTime);

                return cell;
            });

            // With selection off, taps still raise ItemTapped, and no row stays highlighted.
            list.SelectionMode = ListViewSelectionMode.None;

            list.ItemTapped += List_ItemTapped;

            StackLayout stackHeader = new StackLayout { HeightRequest = 55, Padding = 5 };

            SearchBar sb = new SearchBar { HeightRequest = 45, Placeholder = "Pesquisar..." };
            sb.TextChanged += SearchBar_TextChanged;

            stackHeader.Children.Add(sb);
            // The search bar sits in the list header, so it scrolls with the rows.
            list.Header = stackHeader;

            stack.Children.Add(list);

            Frame frame = new Frame()
            {
                CornerRadius = 10,
                Padding = 0,
                Content = stack,
            };

            this.Content = frame;

            this.Padding = 10;

            _search = sb;
            _lista = pesquisar;
            _listview = list;

            _timer.Elapsed += _timer_Elapsed;
        }

        private void List_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            this.Ok(((Pesquisar<T>)e.Item).Item);
        }

        private void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            _timer.Stop();
            _timer.Start();
        }

        private void _timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Elapsed runs on a thread-pool thread and repeats by default, so it is stopped to
            // filter once per pause.
            _timer.Stop();

            string searchText = _search.Text;

            MainThread.BeginInvokeOnMainThread(() =>
            {
                // It always filters the full original list, so shorter text widens the results
                // again. Empty text matches every entry that has a non-empty title or description.
                var listview = _lista
                    .Where(l => (!string.IsNullOrEmpty(l.Titulo) && l.Titulo.ToUpper().Contains(searchText.ToUpper())) ||
                                (!string.IsNullOrEmpty(l.Descricao) && l.Descricao.ToUpper().Contains(searchText.ToUpper()))).ToList();

                // ItemsSource must be changed on the UI thread, which is why it goes through
                // BeginInvokeOnMainThread.
                _listview.ItemsSource = listview;
            });
        }

        /// <summary>
        /// GetItem must have been called first, otherwise the completion source is null. Only the
        /// first choice (a tap or the back button) completes the task and closes the popup; a
        /// later one before it has closed is ignored.
        /// </summary>
        public async void Ok(T item)
        {
            if (_taskCompletionSource.TrySetResult(item))
            {
                await PopupNavigation.Instance.PopAsync();
            }
        }
        /// <summary>
        /// Each call replaces the completion source, so a task returned earlier would never
        /// complete.
        /// </summary>
        public Task<T> GetItem()
        {
            _taskCompletionSource = new TaskCompletionSource<T>();

            return _taskCompletionSource.Task;
        }

        protected override bool OnBackButtonPressed()
        {
            // The back button yields default(T), which is null for reference types.
            if (_taskCompletionSource.TrySetResult(default(T)))
            {
                PopupNavigation.Instance.PopAsync();
            }

            // The back press is always consumed, even when the task was already completed.
            return true;
        }
    }
}
