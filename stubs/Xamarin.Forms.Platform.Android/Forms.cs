// Stand-in for Xamarin.Forms.Platform.Android's Xamarin.Forms.Forms: not the real Android platform.
// Init installs Forms' platform services for the host, so pages, bindings and navigation run with
// nothing drawn, and answers Page.DisplayAlert/DisplayActionSheet/DisplayPromptAsync from
// Android.App.DialogQueue.
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        static readonly object DialogSubscriber = new object();

        public static bool IsInitialized { get; private set; }

        public static void SetFlags(params string[] flags)
        {
            Device.SetFlags(flags);
        }

        /// <summary>
        /// May be called again (each MainActivity, each test): the services are installed afresh.
        /// </summary>
        public static void Init(Context activity, Bundle bundle)
        {
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, AndroidSystemResourcesProvider>();
            SubscribeDialogs();
            IsInitialized = true;
        }

        static void SubscribeDialogs()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(DialogSubscriber, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(DialogSubscriber, Page.ActionSheetSignalName);
            MessagingCenter.Unsubscribe<Page, PromptArguments>(DialogSubscriber, Page.PromptSignalName);

            MessagingCenter.Subscribe<Page, AlertArguments>(DialogSubscriber, Page.AlertSignalName, (page, args) =>
            {
                string answer = args.Accept == null
                    ? DialogQueue.Answer(args.Title, args.Message, args.Cancel)
                    : DialogQueue.Answer(args.Title, args.Message, args.Accept, args.Cancel);
                Answer(() => args.SetResult(args.Accept != null && answer == args.Accept));
            });

            // An action sheet has no accept button: with nothing queued its first choice is taken.
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(DialogSubscriber, Page.ActionSheetSignalName, (page, args) =>
            {
                var choices = (args.Buttons ?? Enumerable.Empty<string>()).Concat(new[] { args.Destruction, args.Cancel }).Where(b => b != null).ToArray();
                string answer = DialogQueue.Answer(args.Title, null, choices.FirstOrDefault(), choices.Skip(1).ToArray());
                Answer(() => args.SetResult(answer));
            });

            // A queued answer other than a button is the text typed; accept keeps the initial text.
            MessagingCenter.Subscribe<Page, PromptArguments>(DialogSubscriber, Page.PromptSignalName, (page, args) =>
            {
                string answer = DialogQueue.Answer(args.Title, args.Message, args.Accept, args.Cancel);
                string text = answer == args.Cancel ? null : answer == args.Accept ? args.InitialValue ?? "" : answer;
                Answer(() => args.SetResult(text));
            });
        }

        /// <summary>
        /// The user's answer arrives later, through the main looper, as a tap would.
        /// </summary>
        static void Answer(System.Action setResult)
        {
            if (Looper.MainLooper == null || !new Handler(Looper.MainLooper).Post(setResult))
            {
                setResult();
            }
        }
    }
}
