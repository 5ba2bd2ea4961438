// Stand-in for Acr.UserDialogs: not the real library. There is no screen: loading indicators
// print their text, and alerts, confirmations and action sheets print their title, message and
// buttons and take the user's answer from Android.App.DialogQueue (with nothing queued, the
// accept button: OK for an alert or confirmation, the first option of an action sheet).
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Android.App;

namespace Acr.UserDialogs
{
    public enum MaskType
    {
        Black,
        Clear,
        Gradient,
        None
    }

    public interface IProgressDialog : IDisposable
    {
        string Title { get; set; }

        bool IsShowing { get; }

        void Show();

        void Hide();
    }

    public interface IUserDialogs
    {
        void ShowLoading(string title = null, MaskType? maskType = null);

        void HideLoading();

        IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null);

        IDisposable Alert(string message, string title = null, string okText = null);

        Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null);

        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null);

        Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons);
    }

    public static class UserDialogs
    {
        static IUserDialogs _instance;
        static readonly object _sync = new object();

        /// <summary>
        /// The activity the dialogs belong to, as given to Init.
        /// </summary>
        public static Activity Activity { get; private set; }

        public static void Init(Activity activity)
        {
            Activity = activity ?? throw new ArgumentNullException(nameof(activity));
        }

        /// <summary>
        /// Whether a loading indicator (ShowLoading or Loading) is on screen; a test or a run waits
        /// for it to close before the next touch, as a user would.
        /// </summary>
        public static bool IsLoadingShowing => LoadingIndicator.Showing > 0;

        public static IUserDialogs Instance
        {
            get
            {
                lock (_sync)
                {
                    return _instance ?? (_instance = new UserDialogsImplementation());
                }
            }
            set
            {
                lock (_sync)
                {
                    _instance = value;
                }
            }
        }
    }

    public class UserDialogsImplementation : IUserDialogs
    {
        public const string DefaultOkText = "Ok";
        public const string DefaultCancelText = "Cancel";

        readonly object _sync = new object();
        IProgressDialog _loading;

        public void ShowLoading(string title = null, MaskType? maskType = null)
        {
            IProgressDialog previous;
            var current = new LoadingIndicator(title);
            lock (_sync)
            {
                previous = _loading;
                _loading = current;
            }
            previous?.Hide();
            current.Show();
        }

        public void HideLoading()
        {
            IProgressDialog loading;
            lock (_sync)
            {
                loading = _loading;
                _loading = null;
            }
            loading?.Hide();
        }

        /// <summary>
        /// onCancel and cancelText are ignored here, so no cancel button is ever shown and onCancel
        /// never runs, unlike the library, which shows one when onCancel is given.
        /// </summary>
        public IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null)
        {
            var dialog = new LoadingIndicator(title);
            if (show)
            {
                dialog.Show();
            }
            return dialog;
        }

        /// <summary>
        /// The alert is answered at once and disposing the result does nothing, whereas in the
        /// library disposing it closes an alert still on screen.
        /// </summary>
        public IDisposable Alert(string message, string title = null, string okText = null)
        {
            DialogQueue.Answer(title, message, okText ?? DefaultOkText);
            return new Dismissed();
        }

        /// <summary>
        /// The task completes at once and a token cancelled later has no effect, whereas in the
        /// library the task waits for the user's tap and cancelling closes the dialog.
        /// </summary>
        public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null)
        {
            if (cancelToken?.IsCancellationRequested == true)
            {
                return Task.FromCanceled(cancelToken.Value);
            }
            DialogQueue.Answer(title, message, okText ?? DefaultOkText);
            return Task.CompletedTask;
        }

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null)
        {
            if (cancelToken?.IsCancellationRequested == true)
            {
                return Task.FromCanceled<bool>(cancelToken.Value);
            }
            var ok = okText ?? DefaultOkText;
            var answer = DialogQueue.Answer(title, message, ok, cancelText ?? DefaultCancelText);
            return Task.FromResult(answer == ok);
        }

        /// <summary>
        /// Answers with the text of the chosen button: an option, the destructive or the cancel
        /// button. The accept button is the first option.
        /// </summary>
        public Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons)
        {
            if (cancelToken?.IsCancellationRequested == true)
            {
                return Task.FromCanceled<string>(cancelToken.Value);
            }
            var choices = new List<string>();
            foreach (var button in buttons ?? new string[0])
            {
                if (!string.IsNullOrEmpty(button))
                {
                    choices.Add(button);
                }
            }
            if (!string.IsNullOrEmpty(destructive))
            {
                choices.Add(destructive);
            }
            if (!string.IsNullOrEmpty(cancel))
            {
                choices.Add(cancel);
            }
            if (choices.Count == 0)
            {
                throw new ArgumentException("An action sheet needs at least one button");
            }
            var answer = DialogQueue.Answer(title, null, choices[0], choices.GetRange(1, choices.Count - 1).ToArray());
            return Task.FromResult(answer);
        }

        sealed class Dismissed : IDisposable
        {
            public void Dispose()
            {
            }
        }
    }

    /// <summary>
    /// A loading indicator: prints its title when shown and when hidden.
    /// </summary>
    sealed class LoadingIndicator : IProgressDialog
    {
        static int _showingCount;

        readonly object _sync = new object();
        bool _showing;

        public LoadingIndicator(string title)
        {
            Title = title;
        }

        /// <summary>
        /// How many indicators are showing.
        /// </summary>
        public static int Showing => Volatile.Read(ref _showingCount);

        /// <summary>
        /// Setting Title after Show prints nothing here, while the library updates the text on
        /// screen.
        /// </summary>
        public string Title { get; set; }

        public bool IsShowing
        {
            get
            {
                lock (_sync)
                {
                    return _showing;
                }
            }
        }

        public void Show()
        {
            lock (_sync)
            {
                if (_showing)
                {
                    return;
                }
                _showing = true;
                Interlocked.Increment(ref _showingCount);
            }
            Console.WriteLine("[loading] " + (Title ?? string.Empty));
        }

        public void Hide()
        {
            lock (_sync)
            {
                if (!_showing)
                {
                    return;
                }
                _showing = false;
                Interlocked.Decrement(ref _showingCount);
            }
            Console.WriteLine("[loading done] " + (Title ?? string.Empty));
        }

        public void Dispose()
        {
            Hide();
        }
    }
}
