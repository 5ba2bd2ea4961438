// The phone's touches, read from standard input one a line. Each line runs once what the line
// before started has settled, and does on the screen what a finger (or the Back key, or the
// camera) would: it fires what the view itself fires and never calls a view model.
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using Acr.UserDialogs;
using Android.App;
using Android.OS;
using Plugin.CurrentActivity;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;

namespace Launcher
{
    static class Touches
    {
        static readonly TimeSpan Patience = TimeSpan.FromSeconds(30);
        // Longer than the app's search debounce (500 ms), so a typed search has run.
        const int QuietMillis = 700;

        public static bool InputEnded { get; private set; }

        /// <summary>
        /// Reads the lines until the end of the input, then quits the main loop.
        /// </summary>
        public static void ReadInput()
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                Settle();
                Console.WriteLine("> " + line);
                try
                {
                    Run(line);
                }
                catch (Exception e)
                {
                    var frame = e.StackTrace?.Split('\n')[0].Trim();
                    Say($"{e.GetType().Name}: {e.Message} ({frame})");
                }
            }
            Settle();
            InputEnded = true;
            Looper.MainLooper.Quit();
        }

        static void Run(string line)
        {
            int space = line.IndexOf(' ');
            string verb = space < 0 ? line : line.Substring(0, space);
            string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            switch (verb)
            {
                case "wait":
                    Wait(rest);
                    break;
                case "answer":
                    DialogQueue.Enqueue(rest);
                    break;
                case "back":
                case "screen":
                case "type":
                case "tap":
                case "pick":
                case "select":
                case "check":
                case "scan":
                    OnMain(() =>
                    {
                        Touch(verb, rest);
                        return true;
                    });
                    break;
                default:
                    Say("unknown line; the lines are: screen, type <field> = <text>, tap <text>, "
                        + "pick <picker> = <item>, select <text>, check <text>, back, answer <button>, scan <code>, wait <Page>");
                    break;
            }
        }

        /// <summary>
        /// Waits for a quiet period in which the main looper runs nothing and has nothing queued
        /// and no loading indicator shows: what a view model runs on Task.Run shows a loading
        /// indicator or comes back through the looper. Gives up after 30 s.
        /// </summary>
        static void Settle()
        {
            var quiet = Stopwatch.StartNew();
            var total = Stopwatch.StartNew();
            while (quiet.ElapsedMilliseconds < QuietMillis)
            {
                if (total.Elapsed > Patience)
                {
                    var busy = UserDialogs.IsLoadingShowing ? "a loading indicator shows" : "the main loop runs";
                    Say($"still busy after 30 s ({busy}); going on");
                    return;
                }
                Thread.Sleep(10);
                if (!Looper.MainLooper.IsIdle || UserDialogs.IsLoadingShowing)
                {
                    quiet.Restart();
                }
            }
        }

        static void Wait(string pageName)
        {
            var total = Stopwatch.StartNew();
            while (!OnMain(() => Screen.Pages().Any(p => p.GetType().Name == pageName)))
            {
                if (total.Elapsed > Patience)
                {
                    Say($"no {pageName} on screen after 30 s");
                    return;
                }
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Runs the work on the main looper and waits for it.
        /// </summary>
        static T OnMain<T>(Func<T> work)
        {
            T result = default(T);
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                new Handler(Looper.MainLooper).Post(() =>
                {
                    try
                    {
                        result = work();
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                done.Wait();
            }
            if (error != null)
            {
                ExceptionDispatchInfo.Capture(error).Throw();
            }
            return result;
        }

        static void Touch(string verb, string rest)
        {
            if (verb == "back")
            {
                var activity = ActivityHost.CurrentActivity ?? CrossCurrentActivity.Current.Activity;
                if (activity == null)
                {
                    Say("no activity on screen");
                    return;
                }
                activity.OnBackPressed();
                return;
            }
            var screen = Screen.Read();
            if (screen == null)
            {
                Say("no page on screen");
                return;
            }
            switch (verb)
            {
                case "screen":
                    Screen.Print(screen);
                    break;
                case "tap":
                    // Failing a button or tappable view, a finger on a row's text taps the row.
                    var target = Innermost(screen.Descendants().Where(n => n.Tap != null && n.Shows(rest)))
                        ?? screen.Descendants().FirstOrDefault(n => n.Select != null && n.Shows(rest));
                    Press(target, rest, $"no button \"{rest}\"");
                    break;
                case "select":
                    var row = screen.Descendants().FirstOrDefault(n => n.Kind == "row" && n.Shows(rest));
                    var inRow = row == null ? null : Innermost(row.Descendants().Where(n => n.Tap != null && n.Shows(rest)));
                    Press(inRow ?? row, rest, row == null ? $"no row \"{rest}\"" : null);
                    break;
                case "check":
                    Check(screen, rest);
                    break;
                case "type":
                    Type(screen, rest);
                    break;
                case "pick":
                    Pick(screen, rest);
                    break;
                case "scan":
                    Scan(screen, rest);
                    break;
            }
        }

        /// <summary>
        /// The first candidate, or one inside it that is inside all before it: the view a finger
        /// on the text reaches first.
        /// </summary>
        static Node Innermost(System.Collections.Generic.IEnumerable<Node> candidates)
        {
            Node best = null;
            foreach (var node in candidates)
            {
                if (best != null && !node.IsInside(best))
                {
                    break;
                }
                best = node;
            }
            return best;
        }

        static void Press(Node node, string text, string missing)
        {
            if (node == null)
            {
                Say(missing);
            }
            else if (!node.IsEnabled)
            {
                Say($"\"{text}\" is disabled");
            }
            else if ((node.Tap ?? node.Select) == null)
            {
                Say($"\"{text}\" takes no tap");
            }
            else
            {
                (node.Tap ?? node.Select)();
            }
        }

        /// <summary>
        /// The check box or switch that shows the text itself, else the one nearest a view showing
        /// it: fewest steps up to a layout holding both (not past a list row), then in the same
        /// grid row, then fewest views between them.
        /// </summary>
        static void Check(Node screen, string text)
        {
            var order = screen.Descendants().ToList();
            var boxes = order.Where(n => n.Toggle != null).ToList();
            var best = boxes.FirstOrDefault(n => n.ShowsItself(text));
            var bestScore = (Up: int.MaxValue, OtherRow: 1, Apart: int.MaxValue);
            foreach (var box in best == null ? boxes : Enumerable.Empty<Node>())
            {
                int up = 0;
                for (var around = box; around != null && around.Kind != "page"; around = around.Parent, up++)
                {
                    var labels = around.Descendants().Where(n => n.ShowsItself(text)).ToList();
                    foreach (var label in labels)
                    {
                        bool otherRow = around.Element is Grid && Grid.GetRow(ChildOf(around, label)) != Grid.GetRow(ChildOf(around, box));
                        var score = (Up: up, OtherRow: otherRow ? 1 : 0, Apart: Math.Abs(order.IndexOf(label) - order.IndexOf(box)));
                        if (score.CompareTo(bestScore) < 0)
                        {
                            best = box;
                            bestScore = score;
                        }
                    }
                    if (labels.Count > 0 || around.Kind == "row")
                    {
                        break;
                    }
                }
            }
            if (best == null)
            {
                Say($"no check box \"{text}\"");
            }
            else if (!best.IsEnabled || best.Element is VisualElement visual && !visual.IsEnabled)
            {
                Say($"check box \"{text}\" is disabled");
            }
            else
            {
                best.Toggle();
            }
        }

        /// <summary>
        /// The child of the layout that holds the node (or is it).
        /// </summary>
        static BindableObject ChildOf(Node layout, Node node)
        {
            while (node.Parent != layout && node.Parent != null)
            {
                node = node.Parent;
            }
            return node.Element as BindableObject;
        }

        static void Type(Node screen, string rest)
        {
            if (!Split(rest, out var field, out var text))
            {
                return;
            }
            var node = Find(screen, n => n.Type != null, field);
            if (node == null)
            {
                Say($"no field \"{field}\"");
            }
            else if (!node.IsEnabled)
            {
                Say($"field \"{field}\" is disabled");
            }
            else
            {
                node.Type(text);
            }
        }

        static void Pick(Node screen, string rest)
        {
            if (!Split(rest, out var title, out var choice))
            {
                return;
            }
            var picker = (Picker)Find(screen, n => n.Element is Picker, title)?.Element;
            int index = picker == null ? -1 : picker.Items.ToList().FindIndex(i => Screen.Same(i, choice));
            if (picker == null)
            {
                Say($"no picker \"{title}\"");
            }
            else if (!picker.IsEnabled)
            {
                Say($"picker \"{title}\" is disabled");
            }
            else if (index < 0)
            {
                Say($"picker \"{title}\" has no \"{choice}\" (it has: {string.Join(", ", picker.Items)})");
            }
            else
            {
                picker.SelectedIndex = index;
            }
        }

        /// <summary>
        /// The camera reads the code: the scanner view on screen gets it in the first format its
        /// options allow (QR code when they allow any).
        /// </summary>
        static void Scan(Node screen, string code)
        {
            var scanner = screen.Descendants().Select(n => n.Element).OfType<ZXingScannerView>().FirstOrDefault();
            if (scanner == null)
            {
                Say("no scanner on screen");
                return;
            }
            if (!scanner.IsScanning || !scanner.IsAnalyzing)
            {
                Say("the scanner is not scanning");
                return;
            }
            var formats = scanner.Options?.PossibleFormats;
            scanner.RaiseScanResult(new ZXing.Result(code, null, null, formats != null && formats.Count > 0 ? formats[0] : ZXing.BarcodeFormat.QR_CODE));
        }

        /// <summary>
        /// The field or picker with that placeholder, title or x:Name; else, for one that has
        /// none, the first after the label that shows the name.
        /// </summary>
        static Node Find(Node screen, Func<Node, bool> kind, string name)
        {
            var nodes = screen.Descendants().ToList();
            int label = nodes.FindIndex(n => n.Kind == "label" && n.ShowsItself(name));
            return nodes.FirstOrDefault(n => kind(n) && Named(n, name)) ?? (label < 0 ? null : nodes.Skip(label + 1).FirstOrDefault(kind));
        }

        static bool Named(Node node, string name)
        {
            return node.Names.Any(n => !string.IsNullOrEmpty(n) && Screen.Same(n, name));
        }

        static bool Split(string rest, out string name, out string value)
        {
            int equals = rest.IndexOf('=');
            name = equals < 0 ? rest : rest.Substring(0, equals).Trim();
            value = equals < 0 ? "" : rest.Substring(equals + 1).Trim();
            if (equals < 0)
            {
                Say("write it as <name> = <value>");
            }
            return equals >= 0;
        }

        static void Say(string text)
        {
            Console.WriteLine("[launcher] " + text);
        }
    }
}
