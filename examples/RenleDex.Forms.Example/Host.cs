// The host's part for the RenleDex.Forms pages off a device: the Forms platform stand-in, the
// application with its navigation page (the activity feed at its root) and the services handed in.
// It performs the user's actions on the UI thread, waits until the app is idle, answers alerts,
// action sheets and the photo picker as the user chooses, and prints the screen as text: the
// navigation stack, the popups, each visible view's text ([n] before what can be tapped), the open
// dialog and what the device showed meanwhile. Tests drive it in-process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using FormsPlatform;
using Plugin.Media;
using RenleDex.Forms.Models;
using RenleDex.Forms.PageModels;
using RenleDex.Forms.Pages;
using RenleDex.Standard.DB;
using RenleDex.Standard.Platforms;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace RenleDex.Forms.Example
{
    /// <summary>
    /// Fills the application's resource dictionary with the colour keys the pages look up; each hex
    /// string becomes a Color.
    /// </summary>
    public class App : Application
    {
        public App()
        {
            foreach (var (key, color) in new[] { ("backgroundColor", "#FFFFFF"), ("SecondarybackgroundColor", "#F2F2F2"), ("TextPrimaryColor", "#1C1C1C"),
                ("TextSecondaryColor", "#7A7A7A"), ("TextTernaryColor", "#4A4A4A"), ("ButtonBackgroundColor", "#1C1C1C"), ("ButtonForegroundColor", "#FFFFFF") })
                Resources[key] = Color.FromHex(color);
        }
    }

    /// <summary>
    /// One Host drives one signed-in session. Each public call treats the calling thread as the UI
    /// thread, waits for idle, and returns the screen text.
    /// </summary>
    public sealed class Host
    {
        /// <summary>
        /// Maps icon-font characters to the bracketed words that Show prints in their place. A
        /// character that is not listed passes through unchanged.
        /// </summary>
        static readonly Dictionary<string, string> Glyphs = new Dictionary<string, string>
        {
            { "\uF104", "(back)" }, { "\uF0C9", "(menu)" }, { "\uF03E", "(picture)" }, { "\uF057", "(remove photo)" }, { "\uF164", "(liked)" },
            { "\uF087", "(like)" }, { "\uF141", "(...)" }, { "\uF075", "(comment)" }, { "\uF044", "(new post)" }, { "\uF0F3", "(interactions)" }
        };

        readonly PlatformServices platform;
        /// <summary>
        /// Alerts and action sheets raised by the pages that are not answered yet, oldest first.
        /// MessagingCenter callbacks fill it, so every access takes the lock.
        /// </summary>
        readonly List<object> dialogs = new List<object>();
        /// <summary>
        /// Rebuilt on every Screen call. The printed [n] numbers are positions in this list, so tap
        /// N always refers to the last screen returned.
        /// </summary>
        readonly List<(Element Target, string Text)> tappable = new List<(Element, string)>();
        /// <summary>
        /// The page that was last sent Appearing; Settle compares it with Top to see when the
        /// visible page changed.
        /// </summary>
        Page shown;

        /// <summary>
        /// Without dbPath, the database is one file per auth token in the temp folder. Different
        /// tokens get separate local stores, and the same token reuses its store on later runs.
        /// </summary>
        public Host(string baseUrl, string auth, string dbPath = null)
        {
            platform = FormsHost.Init();
            Services = new Services(new DBManagerParams
            {
                BaseUrl = baseUrl.TrimEnd('/'),
                Platform = Platform.XAMARIN,
                DatabasePath = dbPath ?? Path.Combine(Path.GetTempPath(), "renledex-forms-" + auth + ".db3")
            }, auth);
            // Registration must come before any page is created, since pages fetch these services
            // from DependencyService.
            Services.Register();
            // Alert and action-sheet requests are queued here instead of being shown. The page
            // awaiting one stays pending until Choose calls SetResult.
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, args) => { lock (dialogs) dialogs.Add(args); });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, args) => { lock (dialogs) dialogs.Add(args); });
        }

        public Services Services { get; }
        public NavigationPage Navigation { get; private set; }
        /// <summary>
        /// How long nothing may happen before WaitIdle treats the app as idle.
        /// </summary>
        public TimeSpan Quiet { get; set; } = TimeSpan.FromMilliseconds(100);
        /// <summary>
        /// Null unless the media plugin's current implementation is this example's
        /// MediaImplementation.
        /// </summary>
        MediaImplementation Media => CrossMedia.Current as MediaImplementation;

        /// <summary>Signs in, shows the loading page, then the activity feed, and returns the screen.</summary>
        public string Start() => OnUi(() =>
        {
            // The awaits inside SignIn resume on the UI context that OnUi attached. The loop
            // therefore runs that context's queue until the task ends, and GetResult then rethrows
            // any sign-in failure.
            var signIn = Services.SignIn();
            while (!signIn.IsCompleted)
                platform.Ui.RunPending();
            signIn.GetAwaiter().GetResult();
            // The loading page says when to go on; then the feed shows.
            MessagingCenter.Subscribe<ChatStartMessage>(this, "GoNext", message =>
            {
                Services.Said.Add("message: GoNext");
                Navigation = new NavigationPage(new ActivityFeedPage
                {
                    BindingContext = new ActivityFeedPageModel { Title = Services.GetText("Slider_ActivityFeed"), OverrideBackButton = false, OverrideRightButton = 2 }
                });
                // Navigation stays null until this message arrives; before that, Stack and Top
                // fall back to the main page.
                Application.Current.MainPage = Navigation;
            });
            // Application.Current is set only after sign-in, so the pages are built with Me,
            // EventId and the participants already loaded.
            Application.Current = new App { MainPage = new LoadingPage() };
            return Screen(WaitIdle());
        });

        /// <summary>The calling thread is the UI thread while the host works.</summary>
        T OnUi<T>(Func<T> work)
        {
            // The caller's SynchronizationContext is restored in finally, so the thread gets its
            // own context back even when the work throws.
            var caller = SynchronizationContext.Current;
            platform.Ui.Attach();
            try
            {
                return work();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(caller);
            }
        }

        /// <summary>Performs one action: tap N|TEXT, type TEXT, choose BUTTON, pick PATH, cancel, back, screen.</summary>
        public string Do(string line) => OnUi(() =>
        {
            // Splits only at the first space, so "tap Delete post" gives the action tap and the
            // argument "Delete post".
            var parts = line.Trim().Split(new[] { ' ' }, 2);
            string arg = parts.Length > 1 ? parts[1] : "";
            string error = null;
            switch (parts[0])
            {
                case "tap": error = Tap(arg); break;
                case "type":
                    // Fills the first visible Editor on the top page, in tree order.
                    var editor = Visible(Top).OfType<Editor>().FirstOrDefault();
                    if (editor == null)
                        error = "no text field";
                    else
                        editor.Text = arg;
                    break;
                case "choose": error = Choose(arg); break;
                case "pick":
                case "cancel":
                    // pick answers the open picker with a file path; cancel answers it with null.
                    if (Media?.Open == null)
                        error = "no photo picker open";
                    else
                        Media.Answer(parts[0] == "pick" ? arg : null);
                    break;
                case "back":
                    // Back goes to the top popup if one is open, otherwise to the navigation page.
                    if (Top is PopupPage popup)
                        popup.SendBackButtonPressed();
                    else
                        Navigation.SendBackButtonPressed();
                    break;
                case "screen": break;
                default: error = "unknown action"; break;
            }
            // An error is printed in parentheses, but the screen is still returned, so the caller
            // always sees the current state.
            return (error == null ? "" : "(" + error + ")\n") + Screen(WaitIdle());
        });

        string Tap(string arg)
        {
            // A number from 1 to the entry count picks that entry. Otherwise the first entry whose
            // text equals arg (ignoring case) is used, then the first whose text contains it. For
            // example, "tap like" with entries "(back)" and "(like) 3" finds no equal text and
            // takes "(like) 3" by substring. "tap 0" falls through to the text search.
            var hit = int.TryParse(arg, out int n) && n >= 1 && n <= tappable.Count ? tappable[n - 1]
                : tappable.FirstOrDefault(t => t.Text.Equals(arg, StringComparison.OrdinalIgnoreCase));
            if (hit.Target == null)
                hit = tappable.FirstOrDefault(t => t.Text.IndexOf(arg, StringComparison.OrdinalIgnoreCase) >= 0);
            switch (hit.Target)
            {
                case null: return "nothing to tap: " + arg;
                case Button button: button.SendClicked(); break;
                // A cell is tapped through its ListView, which is passed the cell's row index
                // among the templated items.
                case Cell cell: ((ListView)cell.Parent).NotifyRowTapped(((ListView)cell.Parent).TemplatedItems.IndexOf(cell), cell); break;
                case View view:
                    // Only plain views are checked for IsEnabled here. Every tap recognizer is
                    // fired, over a copy of the list taken by ToList.
                    if (!view.IsEnabled)
                        return "disabled";
                    foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                        tap.SendTapped(view);
                    break;
            }
            return null;
        }

        /// <summary>
        /// Always answers the oldest open dialog. An alert gets true only when the button matches
        /// its Accept text; any other word, Cancel included, answers false. An action sheet needs a
        /// button equal to its cancel, destruction or one of its buttons.
        /// </summary>
        string Choose(string button)
        {
            object dialog;
            lock (dialogs)
                dialog = dialogs.FirstOrDefault();
            switch (dialog)
            {
                case AlertArguments alert:
                    alert.SetResult(button.Equals(alert.Accept ?? "", StringComparison.OrdinalIgnoreCase));
                    break;
                case ActionSheetArguments sheet:
                    var chosen = new[] { sheet.Cancel, sheet.Destruction }.Concat(sheet.Buttons).FirstOrDefault(b => b != null && b.Equals(button, StringComparison.OrdinalIgnoreCase));
                    if (chosen == null)
                        return "no such button: " + button;
                    sheet.SetResult(chosen);
                    break;
                default: return "no dialog open";
            }
            // The dialog is removed only once it has been answered. An action sheet given an
            // unknown button stays open.
            lock (dialogs)
                dialogs.Remove(dialog);
            return null;
        }

        /// <summary>The page the user sees: the top popup, else the top of the navigation stack.</summary>
        Page Top => (Page)PopupNavigation.Instance.PopupStack.LastOrDefault() ?? Navigation?.CurrentPage ?? Application.Current.MainPage;

        /// <summary>
        /// Before the navigation page exists, the stack is just the main page, such as the
        /// LoadingPage during Start.
        /// </summary>
        IEnumerable<Page> Stack => Navigation?.Navigation.NavigationStack ?? new[] { Application.Current.MainPage };

        /// <summary>Runs the UI thread until nothing runs, no request is open and no handler is busy (one
        /// waiting for the user's answer is not) for the Quiet time; false if that takes over 20 s.</summary>
        public bool WaitIdle()
        {
            // The quiet period restarts whenever something is busy: UI work ran, the top page
            // changed, a feed request is open, the thread pool has queued work, or a UI handler
            // runs while no dialog or picker awaits the user. With Quiet at 100 ms, the loop polls
            // every 5 ms and returns once 100 ms pass with none of these.
            var deadline = DateTime.UtcNow.AddSeconds(20);
            var quietSince = DateTime.UtcNow;
            while (DateTime.UtcNow < deadline)
            {
                bool ran = platform.Ui.RunPending();
                ran |= Settle();
                bool waitingForUser;
                lock (dialogs)
                    waitingForUser = dialogs.Count > 0 || Media?.Open != null;
                if (ran || Services.Feed.InFlight > 0 || ThreadPool.PendingWorkItemCount > 0 || (platform.Ui.Running > 0 && !waitingForUser))
                    quietSince = DateTime.UtcNow;
                else if (DateTime.UtcNow - quietSince >= Quiet)
                    return true;
                Thread.Sleep(5);
            }
            return false;
        }

        /// <summary>What the platform does as pages come and go: pages get their platform (so their
        /// alerts show) and the page on top appears, the one before disappears.</summary>
        bool Settle()
        {
            // The snapshot with ToList is taken before the flags change.
            foreach (var page in Stack.Concat(PopupNavigation.Instance.PopupStack).Where(p => !p.IsPlatformEnabled).ToList())
                page.IsPlatformEnabled = true;
            var top = Top;
            // Appearing and Disappearing are sent only once per change of the top page. Returning
            // true tells WaitIdle that work happened.
            if (top == shown)
                return false;
            shown?.SendDisappearing();
            shown = top;
            top.SendAppearing();
            return true;
        }

        /// <summary>
        /// The output order is: the stack, the popups, the top page's tree, open dialogs oldest
        /// first, the photo picker, progress, then what was said since the last screen.
        /// </summary>
        string Screen(bool idle)
        {
            var text = new StringBuilder();
            text.AppendLine("stack: " + string.Join(" > ", Stack.Select(p => p.GetType().Name)));
            foreach (var popup in PopupNavigation.Instance.PopupStack)
                text.AppendLine("popup: " + popup.GetType().Name);
            // Print refills the list, so numbering restarts at 1 on every screen.
            tappable.Clear();
            Print(Top, 0, text);
            lock (dialogs)
            {
                foreach (var dialog in dialogs)
                {
                    if (dialog is AlertArguments alert)
                        text.AppendLine($"alert: {alert.Title} {alert.Message} [{string.Join("] [", new[] { alert.Accept, alert.Cancel }.Where(b => b != null))}]");
                    else if (dialog is ActionSheetArguments sheet)
                        text.AppendLine($"action sheet: {sheet.Title} [{string.Join("] [", sheet.Buttons.Concat(new[] { sheet.Destruction, sheet.Cancel }).Where(b => b != null))}]");
                }
            }
            if (Media?.Open != null)
                text.AppendLine("photo " + Media.Open + " open: pick PATH or cancel");
            if (Services.Progress != null)
                text.AppendLine("progress: " + Services.Progress);
            lock (Services.Said)
            {
                foreach (var said in Services.Said)
                    text.AppendLine(said);
                // Cleared after printing, so each message appears on exactly one screen.
                Services.Said.Clear();
            }
            if (!idle)
                text.AppendLine("(still busy)");
            return text.ToString();
        }

        /// <summary>
        /// Replaces every listed glyph in turn; null text prints as empty.
        /// </summary>
        static string Show(string text) => text == null ? "" : Glyphs.Aggregate(text, (t, g) => t.Replace(g.Key, g.Value));

        static IEnumerable<Element> Children(Element element)
        {
            // ListView rows are read from TemplatedItems, the cells made for the bound items. A
            // ViewCell's only child is its View.
            if (element is ListView list)
                return Enumerable.Range(0, list.TemplatedItems.Count).Select(i => (Element)list.TemplatedItems[i]);
            if (element is ViewCell cell)
                return new[] { cell.View };
            return ((IElementController)element).LogicalChildren;
        }

        /// <summary>
        /// Yields the element and then its descendants depth-first, cutting off any invisible
        /// subtree.
        /// </summary>
        static IEnumerable<Element> Visible(Element element)
        {
            if (element is VisualElement v && !v.IsVisible)
                yield break;
            yield return element;
            foreach (var child in Children(element).Where(c => c != null))
                foreach (var e in Visible(child))
                    yield return e;
        }

        /// <summary>Texts of the visible views under element, numbering what can be tapped.</summary>
        void Print(Element element, int depth, StringBuilder text)
        {
            if (element == null || (element is VisualElement v && !v.IsVisible))
                return;
            string line = null;
            switch (element)
            {
                case Page page: line = page.GetType().Name + (string.IsNullOrEmpty(page.Title) ? "" : ": " + page.Title); break;
                case Button button: line = "button " + Show(button.Text); break;
                case Editor editor: line = $"text field: {editor.Text} ({editor.Placeholder})"; break;
                case Label label when !string.IsNullOrEmpty(label.Text): line = Show(label.Text); break;
                case Image image when image.Source != null:
                    line = "image: " + (image.Source is UriImageSource uri ? uri.Uri.ToString() : image.Source is FileImageSource file ? file.File : "photo");
                    break;
            }
            // An element counts as tappable if it is any button, a templated ListView cell whose
            // list has an ItemTapped handler, or a view with a tap recognizer that does not pass
            // input through.
            bool canTap = element is Button || (element is Cell && element.Parent is ListView list && list.ItemTemplate != null && HasTapHandler(list))
                || (element is View view && !view.InputTransparent && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any());
            // A tappable element's text is the label and button texts of its visible subtree,
            // joined by spaces; tap TEXT matches against this text.
            var labels = canTap ? Visible(element).Select(e => e is Label l ? Show(l.Text) : e is Button b ? Show(b.Text) : null).Where(t => !string.IsNullOrEmpty(t)).ToList() : null;
            // A tappable non-button with no text is skipped together with its children, so no
            // unlabelled number is printed.
            if (canTap && labels.Count == 0 && !(element is Button))
                return;
            if (canTap)
            {
                tappable.Add((element, string.Join(" ", labels)));
                line = $"[{tappable.Count}] " + (line ?? string.Join(" ", labels))
                    + (element is VisualElement ve && !ve.IsEnabled ? " (disabled)" : "");
            }
            if (line != null)
                text.Append(' ', depth * 2).AppendLine(line);
            // Below a tappable element, only cells are descended into. A cell's inner buttons get
            // their own numbers, while a tapped view's labels are not printed again.
            if (canTap && !(element is Cell))
                return;
            foreach (var child in Children(element))
                Print(child, line == null ? depth : depth + 1, text);
        }

        /// <summary>
        /// Reads the non-public ItemTapped backing field of ListView by reflection. Returns false
        /// if the field is missing or has no subscribers.
        /// </summary>
        static bool HasTapHandler(ListView list) =>
            typeof(ListView).GetField("ItemTapped", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)?.GetValue(list) is Delegate d
            && d.GetInvocationList().Length > 0;
    }
}
