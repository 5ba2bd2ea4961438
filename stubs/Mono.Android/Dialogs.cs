// Stand-in for Mono.Android's Android.App dialogs (Dialog, AlertDialog, ProgressDialog): not the
// real Android. Nothing is drawn: dialogs print their text, and answers come from DialogQueue.
using System;
using System.Collections.Concurrent;
using System.Linq;
using Android.Content;

namespace Android.App
{
    /// <summary>
    /// The answers of the stand-in dialogs (this one's and the dialog libraries'). A test or a run
    /// queues the buttons to press; with nothing queued a dialog answers its accept button.
    /// </summary>
    public static class DialogQueue
    {
        static readonly ConcurrentQueue<string> Answers = new ConcurrentQueue<string>();

        public static void Enqueue(params string[] answers)
        {
            foreach (var answer in answers)
            {
                Answers.Enqueue(answer);
            }
        }

        /// <summary>
        /// Prints the dialog, then returns the next queued answer, or accept when none is queued.
        /// </summary>
        public static string Answer(string title, string message, string accept, params string[] others)
        {
            string answer = Answers.TryDequeue(out var queued) ? queued : accept;
            var buttons = new[] { accept }.Concat(others ?? new string[0]).Where(b => b != null).Select(b => "[" + b + "]");
            Console.WriteLine("[dialog] " + title);
            if (!string.IsNullOrEmpty(message))
            {
                Console.WriteLine("  " + message.Replace("\n", "\n  "));
            }
            Console.WriteLine("  " + string.Join(" ", buttons) + " -> " + answer);
            return answer;
        }
    }

    public class Dialog : Java.Lang.Object
    {
        public Dialog(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public string Title { get; private set; }

        public bool IsShowing { get; private set; }

        public bool CanceledOnTouchOutside { get; private set; } = true;

        public void SetTitle(string title) => Title = title;

        public void SetCanceledOnTouchOutside(bool cancel) => CanceledOnTouchOutside = cancel;

        public virtual void Show()
        {
            IsShowing = true;
            Console.WriteLine("[dialog] " + Title);
        }

        public void Dismiss()
        {
            if (IsShowing)
            {
                IsShowing = false;
                Console.WriteLine("[dialog closed] " + Title);
            }
        }
    }

    public class AlertDialog : Dialog
    {
        protected AlertDialog(Context context)
            : base(context)
        {
        }

        public string Message { get; private set; }

        public void SetMessage(string message) => Message = message;

        public override void Show()
        {
            base.Show();
            if (!string.IsNullOrEmpty(Message))
            {
                Console.WriteLine("  " + Message.Replace("\n", "\n  "));
            }
        }
    }

    /// <summary>
    /// A spinner with a title and a message; it stays until Dismiss.
    /// </summary>
    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context)
            : base(context)
        {
        }
    }
}
