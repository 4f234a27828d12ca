// The phone's screen as text: what the page on screen shows, and the user's commands (tap, type, pick,
// toggle, back, ...), done the way a renderer passes a touch to Xamarin.Forms. Tests drive the app with it
// as a user does: Do("tap Sign in"), then assert on Show().
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Diagnostics.Metrics;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using Pelrevel.Controls;
using Xamarin.Forms;
using Switch = Xamarin.Forms.Switch;

namespace Pelrevel.Headless
{
    public sealed class Screen
    {
        public const string Help =
@"Commands (targets are matched by their text, case-insensitive: exact first, else contained):
  tap <text>             tap a [button], <tappable text or image>, list row (•), tab, menu or toolbar item,
                         a web page's [button] or link, or a button of the alert on top; an image is named
                         by its file (<ellipsis>), and buttons or images that share a name are numbered in
                         screen order ([Submit 1], [Submit 2]: tap Submit 2)
  type <field> = <text>  type into a field, named by its placeholder, name or number (type 1 = ...)
  pick <picker> = <item> choose an item (or a date yyyy-mm-dd) in a picker
  toggle <switch>        flip a switch
  answer <text>          answer the alert, action sheet or question on top: a button's text, or for
                         a question without buttons (the contact picker) the answer itself
  back                   the phone's back button
  menu                   open the side menu
  refresh                pull down to refresh the page
  scroll                 scroll lists down: their next rows come into view
  swipe left | right     swipe the card carousel to the next / previous card
  signin <user> <password>  fill in and send the sign-in form the web page shows
  sleep | resume         the app goes to the background / comes back
  notify <key>=<value> ...  the user opens a push notification carrying that data (notify bill-id=70012)
  show                   show the screen again
  help | quit";

        /// <summary>
        /// Each list brings rows into view eight at a time, and eight more on each scroll, whatever
        /// its height. On a phone, the ListView renderer makes cells appear for the rows that fit
        /// its measured size, as they scroll in.
        /// </summary>
        private const int RowsPerScreen = 8;
        private static int httpActive;
        private static MeterListener httpMeter;
        private static readonly ConditionalWeakTable<ListView, ListState> Lists = new ConditionalWeakTable<ListView, ListState>();
        private static readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> Items = new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();
        private readonly List<Target> targets = new List<Target>();
        private StringBuilder text;
        private Element tapOwner;

        private sealed class Target
        {
            public string Kind;
            public List<string> Names;
            public Action<string> Act;
            public bool Disabled;
            /// <summary>How a button or image shows ([Submit], &lt;ellipsis&gt;), numbered when several do.</summary>
            public string Shown;
        }

        private sealed class ListState
        {
            public int Rows = RowsPerScreen;
            public readonly HashSet<Cell> Appeared = new HashSet<Cell>();
        }

        /// <summary>Creates the app and shows its first page (HeadlessPlatform.Init and DeviceServices.Register first).</summary>
        public static Screen Start()
        {
            WatchHttp();
            // The fingerprint prompt becomes an alert to answer with matched, failed or cancel, in
            // place of the phone's sensor dialog.
            DeviceServices.FingerAnswer = prompt => HeadlessWindow.Ask("Fingerprint: " + prompt, "matched", "failed", "cancel");
            DeviceServices.Quit = HeadlessWindow.Close;
            // An opened URI is only noted on the screen, where on the phone it would open in
            // another app.
            Xamarin.Essentials.Headless.HeadlessEssentials.Opened = uri => HeadlessWindow.Note("opens " + uri);
            // Picking a contact asks for a typed phone number, in place of the phone's contact
            // list.
            Xamarin.Essentials.Headless.HeadlessEssentials.PickContact = () => HeadlessWindow.Ask("Pick a contact: answer with a phone number");
            // MainActivity's order: OnCreate makes the app, loads it and checks the fingerprint sensor; OnStart starts
            // the app; OnResume checks the sensor again.
            HeadlessPlatform.Ui.Invoke(() =>
            {
                var app = new App();
                HeadlessWindow.Attach(app);
                DeviceServices.CheckBiometrics();
                app.SendStart();
                DeviceServices.CheckBiometrics();
            });
            var screen = new Screen();
            screen.Settle();
            return screen;
        }

        public static Application App => HeadlessWindow.App;

        /// <summary>What the screen shows now.</summary>
        public string Show() => HeadlessPlatform.Ui.Get(Render);

        /// <summary>Runs one command and returns when the app has finished with it.</summary>
        public void Do(string command)
        {
            command = command.Trim();
            int space = command.IndexOf(' ');
            string verb = (space < 0 ? command : command.Substring(0, space)).ToLowerInvariant(), arg = space < 0 ? "" : command.Substring(space + 1).Trim();
            HeadlessWindow.ClearNotes();
            HeadlessPlatform.Ui.Invoke(() => Run(verb, arg));
            Settle();
        }

        /// <summary>Waits until the screen shows <paramref name="text"/> (for work the app does after a delay).</summary>
        public bool WaitFor(string text, int timeoutMs = 10000)
        {
            var clock = Stopwatch.StartNew();
            while (!Show().Contains(text, StringComparison.OrdinalIgnoreCase))
            {
                if (clock.ElapsedMilliseconds > timeoutMs)
                    return false;
                Thread.Sleep(50);
                Settle();
            }
            return true;
        }

        private void Run(string verb, string arg)
        {
            Render();
            switch (verb)
            {
                case "tap":
                    if (HeadlessWindow.Dialogs.Count > 0)
                        Find(arg, "dialog").Act(null);
                    else
                        Find(arg, "button", "tap", "row", "toolbar", "tab", "menu").Act(null);
                    break;
                case "answer":
                    var asked = HeadlessWindow.Dialogs.FirstOrDefault() ?? throw new ScreenError("nothing to answer");
                    if (asked.Buttons.Count > 0)
                        Find(arg, "dialog").Act(null);
                    else
                    {
                        HeadlessWindow.Dialogs.Remove(asked);
                        asked.Answer(arg);
                    }
                    break;
                case "type":
                case "pick":
                    var parts = arg.Split(new[] { '=' }, 2);
                    if (parts.Length < 2)
                        throw new ScreenError(verb + " <name> = <value>");
                    Find(parts[0].Trim(), verb == "type" ? "field" : "picker").Act(parts[1].Trim());
                    break;
                case "toggle":
                    Find(arg, "switch").Act(null);
                    break;
                case "refresh":
                    (targets.FirstOrDefault(t => t.Kind == "refresh") ?? throw new ScreenError("nothing here refreshes")).Act(null);
                    break;
                case "back":
                    Back();
                    break;
                case "menu":
                    var flyout = HeadlessWindow.Chain(HeadlessWindow.TopPage()).OfType<FlyoutPage>().FirstOrDefault()
                        ?? throw new ScreenError("this page has no side menu");
                    flyout.IsPresented = true;
                    break;
                case "swipe":
                    (targets.FirstOrDefault(t => t.Kind == "swipe") ?? throw new ScreenError("nothing here to swipe")).Act(arg.ToLowerInvariant());
                    break;
                case "scroll":
                    foreach (var list in targets.Where(t => t.Kind == "list"))
                        list.Act(null);
                    break;
                case "signin":
                    var words = arg.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
                    var web = targets.FirstOrDefault(t => t.Kind == "web") ?? throw new ScreenError("no web page on screen");
                    if (words.Length < 2)
                        throw new ScreenError("signin <user> <password>");
                    web.Act(arg);
                    break;
                case "sleep":
                    App.SendSleep();
                    break;
                case "resume":
                    App.SendResume();
                    DeviceServices.CheckBiometrics();
                    break;
                case "notify":
                    var data = arg.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(pair => pair.Split(new[] { '=' }, 2)).ToList();
                    if (data.Count == 0 || data.Any(pair => pair.Length < 2))
                        throw new ScreenError("notify <key>=<value> ...");
                    OneSignalSDK.Xamarin.OneSignal.Default.Open(data.ToDictionary(pair => pair[0], pair => (object)pair[1]));
                    break;
                case "show":
                case "":
                    break;
                default:
                    throw new ScreenError("unknown command '" + verb + "' (help lists them)");
            }
        }

        private Target Find(string name, params string[] kinds)
        {
            // A disabled button gives way to an enabled one of the same name (a popup's Confirm over the page's).
            var candidates = targets.Where(t => kinds.Contains(t.Kind)).OrderBy(t => Array.IndexOf(kinds, t.Kind)).ThenBy(t => t.Disabled).ToList();
            if (int.TryParse(name, out int number) && kinds.Length == 1 && number >= 1 && number <= candidates.Count)
                return candidates[number - 1];
            return candidates.FirstOrDefault(t => t.Names.Any(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase)))
                ?? candidates.FirstOrDefault(t => t.Names.Any(n => n.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0))
                ?? throw new ScreenError("no " + (kinds.Length > 1 ? "tap target" : kinds[0]) + " '" + name + "' on screen");
        }

        /// <summary>Android's back button: the alert, a modal page, the side menu, the navigation stack.</summary>
        private static void Back()
        {
            var dialog = HeadlessWindow.Dialogs.FirstOrDefault();
            if (dialog != null)
            {
                HeadlessWindow.Dialogs.Remove(dialog);
                dialog.Answer(null);
                return;
            }
            var top = HeadlessWindow.TopPage();
            if (top == null || top.SendBackButtonPressed())
                return;
            // On the first page the phone's back button would leave the app. Here it only adds a
            // note, and the app stays on that page.
            if (top != App.MainPage)
                App.MainPage.Navigation.PopModalAsync();
            else
                HeadlessWindow.Note("back would leave the app: nothing to go back to");
        }

        /// <summary>Waits until the UI thread and the app's web requests are quiet for a moment (bounded).</summary>
        public void Settle(int quietMs = 200, int maxMs = 20000)
        {
            var ui = HeadlessPlatform.Ui;
            var clock = Stopwatch.StartNew();
            var quiet = Stopwatch.StartNew();
            long seen = ui.Posts;
            while (clock.ElapsedMilliseconds < maxMs)
            {
                Thread.Sleep(10);
                if (ui.Busy || Volatile.Read(ref httpActive) > 0 || ui.Posts != seen)
                {
                    seen = ui.Posts;
                    quiet.Restart();
                    continue;
                }
                if (quiet.ElapsedMilliseconds < quietMs)
                    continue;
                bool changed = ui.Get(RendererPass);
                seen = ui.Posts;
                quiet.Restart();
                if (!changed)
                    return;
            }
        }

        /// <summary>What renderers do between changes: lay out the screen, tell lists which rows came into view.</summary>
        private bool RendererPass()
        {
            try
            {
                HeadlessWindow.Relayout();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Layout failed: " + e);
            }
            Render();
            bool changed = false;
            foreach (var list in targets.Where(t => t.Kind == "appear").ToList())
            {
                changed = true;
                list.Act(null);
            }
            return changed;
        }

        private static void WatchHttp()
        {
            if (httpMeter != null)
                return;
            httpMeter = new MeterListener();
            httpMeter.InstrumentPublished = (instrument, listener) =>
            {
                if (instrument.Meter.Name == "System.Net.Http" && instrument.Name == "http.client.active_requests")
                    listener.EnableMeasurementEvents(instrument);
            };
            httpMeter.SetMeasurementEventCallback<long>((i, value, tags, state) => Interlocked.Add(ref httpActive, (int)value));
            httpMeter.Start();
        }

        // ---- what the screen shows ----

        /// <summary>Changes when the page on screen, its alert or its notes change.</summary>
        internal string Glance() => HeadlessPlatform.Ui.Get(() => RuntimeHelpers.GetHashCode(HeadlessWindow.Chain(HeadlessWindow.TopPage()).LastOrDefault())
            + "/" + HeadlessWindow.Dialogs.Count + "/" + HeadlessWindow.PeekNotes().Count);

        private string Render()
        {
            targets.Clear();
            lastLabel = null;
            text = new StringBuilder();
            var top = HeadlessWindow.TopPage();
            if (top == null)
                return "(no page)";
            var chain = HeadlessWindow.Chain(top);
            var page = chain.Last();
            bool canGoBack = top != App.MainPage || chain.OfType<NavigationPage>().Any(n => n.StackDepth > 1
                && NavigationPage.GetHasNavigationBar(HeadlessWindow.Shown(n)) && NavigationPage.GetHasBackButton(HeadlessWindow.Shown(n)));
            text.AppendLine("== " + (string.IsNullOrEmpty(page.Title) ? page.GetType().Name : page.Title) + " ==" + (canGoBack ? "  (back)" : ""));
            foreach (var tabs in chain.OfType<MultiPage<Page>>())
            {
                text.AppendLine("tabs: " + string.Join("  ", tabs.Children.Select(child =>
                {
                    var title = TabTitle(child);
                    Add("tab", () => tabs.CurrentPage = child, title);
                    return child == tabs.CurrentPage ? "[" + title + "]" : title;
                })));
            }
            // Disabled toolbar items are left off the screen and can't be tapped at all, whereas
            // Android shows them greyed out in the toolbar.
            var toolbar = chain.SelectMany(p => p.ToolbarItems).Where(item => item.IsEnabled).ToList();
            if (toolbar.Count > 0)
            {
                text.AppendLine("toolbar: " + string.Join("  ", toolbar.Select(item =>
                {
                    Add("toolbar", () => ((IMenuItemController)item).Activate(), item.Text);
                    return "[" + item.Text + "]";
                })));
            }
            Walk(page, "");
            // Buttons and images that show the same get a number each, in screen order, and keep their plain name too.
            foreach (var same in targets.Where(t => t.Shown != null).GroupBy(t => t.Shown, StringComparer.OrdinalIgnoreCase).Where(g => g.Count() > 1))
            {
                int at = 0, number = 0;
                foreach (var target in same)
                {
                    var numbered = target.Shown.Insert(target.Shown.Length - 1, " " + ++number);
                    at = text.ToString().IndexOf(target.Shown, at, StringComparison.Ordinal);
                    text.Remove(at, target.Shown.Length).Insert(at, numbered);
                    at += numbered.Length;
                    target.Names.Insert(0, numbered.Substring(1, numbered.Length - 2));
                }
            }
            foreach (var flyout in chain.OfType<FlyoutPage>())
            {
                var start = text.Length;
                int first = targets.Count;
                Walk(flyout.Flyout, "");
                var items = text.ToString(start, text.Length - start).Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                text.Length = start;
                text.AppendLine((flyout.IsPresented ? "menu (open): " : "menu: ") + string.Join(" | ", items.Select(i => i.Trim().TrimStart('•', ' '))));
                foreach (var item in targets.Skip(first).Where(t => t.Kind == "row"))
                {
                    var act = item.Act;
                    item.Kind = "menu";
                    item.Act = a =>
                    {
                        flyout.IsPresented = true;
                        act(a);
                    };
                }
            }
            // Only the alert on top is shown and can be answered. Any others wait behind it until
            // it is answered or dismissed.
            foreach (var dialog in HeadlessWindow.Dialogs.Take(1))
            {
                text.AppendLine("! " + string.Join(": ", new[] { dialog.Title, dialog.Message }.Where(s => !string.IsNullOrEmpty(s)))
                    + "  " + string.Join(" ", dialog.Buttons.Select(b => "[" + b + "]")));
                foreach (var button in dialog.Buttons)
                {
                    Add("dialog", () =>
                    {
                        HeadlessWindow.Dialogs.Remove(dialog);
                        dialog.Answer(button);
                    }, button);
                }
            }
            foreach (var note in HeadlessWindow.PeekNotes())
                text.AppendLine("» " + note);
            return text.ToString().TrimEnd();
        }

        private static string TabTitle(Page page)
        {
            for (var p = page; p != null; p = (p as NavigationPage)?.RootPage)
            {
                if (!string.IsNullOrEmpty(p.Title))
                    return p.Title;
                if (!(p is NavigationPage))
                    break;
            }
            return page.GetType().Name;
        }

        private void Add(string kind, Action act, params string[] names) => Add(kind, _ => act(), names);

        private void Add(string kind, Action<string> act, params string[] names) =>
            targets.Add(new Target { Kind = kind, Act = act, Names = names.Where(n => !string.IsNullOrWhiteSpace(n)).Select(n => n.Trim()).ToList() });

        private void Line(string indent, string line) => text.AppendLine(indent + line);

        private string lastLabel;

        /// <summary>Writes what a visible element shows and records what can be done with it.</summary>
        private void Walk(Element element, string indent)
        {
            if (element is VisualElement visual && (!visual.IsVisible || visual.Opacity <= 0 && !(visual is Page)))
                return;
            var owner = tapOwner;
            if (element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                tapOwner = view;
            try
            {
                if (element is CarouselItemView card && !card.IsCentreItem)
                    return;
                if (element is FormsCarousel carousel)
                {
                    var cards = carousel.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
                    if (cards.Count > 1)
                        Line(indent, "(card " + (cards.IndexOf(carousel.CentreItem) + 1) + " of " + cards.Count + ": swipe left / right)");
                    Add("swipe", direction => Swipe(carousel, direction));
                }
                switch (element)
                {
                    case Label label:
                        var value = label.FormattedText?.ToString() ?? label.Text;
                        if (string.IsNullOrWhiteSpace(value))
                            break;
                        value = value.Trim();
                        lastLabel = value;
                        foreach (var span in label.FormattedText?.Spans.Where(sp => sp.GestureRecognizers.OfType<TapGestureRecognizer>().Any()) ?? Enumerable.Empty<Span>())
                            Add("tap", () => span.GestureRecognizers.OfType<TapGestureRecognizer>().ToList().ForEach(t => t.SendTapped(label)), span.Text);
                        if (tapOwner != null)
                        {
                            Tappable(value);
                            Line(indent, "<" + value + ">");
                        }
                        else
                            Line(indent, value);
                        break;
                    case Button button:
                        var buttonText = !string.IsNullOrEmpty(button.Text) ? button.Text : Name(button)
                            ?? System.IO.Path.GetFileNameWithoutExtension((button.ImageSource as FileImageSource)?.File ?? "button");
                        Line(indent, "[" + buttonText + "]" + (button.IsEnabled ? "" : " (disabled)"));
                        Add("button", () =>
                        {
                            // A disabled button on the phone just ignores the touch. Here the tap
                            // fails with a ScreenError, so the command reports it instead of
                            // silently doing nothing.
                            if (!button.IsEnabled)
                                throw new ScreenError("'" + buttonText + "' is disabled");
                            var controller = (IButtonController)button;
                            controller.SendPressed();
                            controller.SendReleased();
                            controller.SendClicked();
                        }, buttonText);
                        targets[targets.Count - 1].Disabled = !button.IsEnabled;
                        targets[targets.Count - 1].Shown = "[" + buttonText + "]";
                        break;
                    case InputView input:
                        Field(input, indent);
                        break;
                    case Switch toggle:
                        var switchName = toggle.AutomationId ?? lastLabel ?? toggle.StyleId;
                        Line(indent, "switch " + switchName + ": " + (toggle.IsToggled ? "on" : "off"));
                        Add("switch", () => Set(toggle, Switch.IsToggledProperty, !toggle.IsToggled), switchName);
                        break;
                    case Picker picker:
                        var pickerName = new[] { picker.Title, picker.AutomationId, lastLabel, picker.StyleId }.FirstOrDefault(n => !string.IsNullOrEmpty(n));
                        Line(indent, "picker " + pickerName + ": " + (picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "(none)")
                            + "  of " + string.Join(" / ", picker.Items.Take(12)) + (picker.Items.Count > 12 ? " …" : ""));
                        Add("picker", item =>
                        {
                            int index = picker.Items.IndexOf(picker.Items.FirstOrDefault(i => string.Equals(i, item, StringComparison.OrdinalIgnoreCase))
                                ?? picker.Items.FirstOrDefault(i => i.IndexOf(item, StringComparison.OrdinalIgnoreCase) >= 0)
                                ?? throw new ScreenError("no item '" + item + "' in " + pickerName));
                            Set(picker, Picker.SelectedIndexProperty, index);
                        }, pickerName, picker.StyleId, picker.AutomationId);
                        break;
                    case DatePicker date:
                        var dateName = date.AutomationId ?? lastLabel ?? date.StyleId;
                        Line(indent, "date " + dateName + ": " + date.Date.ToString("yyyy-MM-dd"));
                        Add("picker", d => Set(date, DatePicker.DateProperty, DateTime.ParseExact(d, "yyyy-MM-dd", CultureInfo.InvariantCulture)), dateName);
                        break;
                    case ActivityIndicator busy:
                        if (busy.IsRunning)
                            Line(indent, "(busy)");
                        break;
                    case WebView _:
                    case HybridWebView _:
                        var web = Web.Of((View)element);
                        Line(indent, "web: " + web.Describe());
                        Add("web", arg =>
                        {
                            var words = arg.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
                            _ = web.SignIn(words[0], words[1]);
                        });
                        foreach (var (name, tap) in web.Taps())
                            Add("tap", () => _ = tap(), name);
                        break;
                    case Image _:
                    case IconView _:
                        if (tapOwner != null && !HasText(tapOwner))
                        {
                            var file = System.IO.Path.GetFileNameWithoutExtension((element as IconView)?.Source
                                ?? ((element as Image)?.Source as FileImageSource)?.File ?? element.AutomationId ?? "image");
                            Tappable(file);
                            Line(indent, "<" + file + ">");
                            targets[targets.Count - 1].Shown = "<" + file + ">";
                        }
                        else if ((element as Image)?.Source is StreamImageSource)
                            Line(indent, "(image)");
                        break;
                    case ListView list:
                        if (list.HeaderElement != null)
                            Walk(list.HeaderElement, indent);
                        Rows(list, indent);
                        if (list.FooterElement != null)
                            Walk(list.FooterElement, indent);
                        break;
                    case ItemsView items:
                        CollectionItems(items, indent);
                        break;
                    default:
                        if (element is View pullable && pullable.GestureRecognizers.OfType<PanGestureRecognizer>().FirstOrDefault() is PanGestureRecognizer pan)
                            Add("refresh", () => Pull(pullable, pan));
                        foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                            Walk(child, indent);
                        break;
                }
            }
            finally
            {
                tapOwner = owner;
            }
        }

        /// <summary>A horizontal drag over the carousel, passed on as 002's carousel renderer passes it.</summary>
        private static void Swipe(FormsCarousel carousel, string direction)
        {
            var width = ((IElementController)carousel).Descendants().OfType<CarouselItemView>().Select(v => v.Width).DefaultIfEmpty(0).Max();
            if (width <= 0)
                throw new ScreenError("the carousel is not laid out");
            double x = (direction == "right" ? 0.75 : direction == "left" ? -0.75 : throw new ScreenError("swipe left | right")) * width;
            carousel.OnPanUpdated(new PanUpdatedEventArgs(GestureStatus.Started, 1), null);
            carousel.OnPanUpdated(new PanUpdatedEventArgs(GestureStatus.Running, 1, x, 0), null);
            carousel.OnPanUpdated(new PanUpdatedEventArgs(GestureStatus.Completed, 1), null);
        }

        private void Tappable(string name)
        {
            var view = (View)tapOwner;
            Add("tap", () =>
            {
                // Only recognizers needing a single tap fire. A TapGestureRecognizer that asks for
                // two or more taps never fires here, unlike on the phone, where a double tap
                // triggers it.
                foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().Where(t => t.NumberOfTapsRequired <= 1).ToList())
                    tap.SendTapped(view);
            }, name);
        }

        private static bool HasText(Element element) =>
            ((IElementController)element).Descendants().OfType<Label>().Any(l => l.IsVisible && !string.IsNullOrWhiteSpace(l.FormattedText?.ToString() ?? l.Text));

        private static string Name(Element element) =>
            new[] { element.AutomationId, element.StyleId }.FirstOrDefault(n => !string.IsNullOrEmpty(n));

        private static void Set(BindableObject element, BindableProperty property, object value) =>
            ((IElementController)element).SetValueFromRenderer(property, value);

        private void Field(InputView input, string indent)
        {
            var name = new[] { input.Placeholder, input.AutomationId, lastLabel, input.StyleId, "field" }.First(n => !string.IsNullOrEmpty(n));
            var shown = string.IsNullOrEmpty(input.Text) ? "(empty)" : input is Entry entry && entry.IsPassword ? new string('•', input.Text.Length) : "'" + input.Text + "'";
            Line(indent, "field " + name + ": " + shown + (input.IsReadOnly || !input.IsEnabled ? " (read-only)" : ""));
            Add("field", value =>
            {
                // Typing into a read-only or disabled field fails with a ScreenError, where on the
                // phone the field would not take the keyboard at all.
                if (input.IsReadOnly || !input.IsEnabled)
                    throw new ScreenError("field " + name + " is read-only");
                // The keyboard stops at MaxLength, as the renderer's length filter does.
                Set(input, InputView.TextProperty, value.Length > input.MaxLength ? value.Substring(0, input.MaxLength) : value);
            }, name, input.AutomationId, input.StyleId, lastLabel);
        }

        /// <summary>A pull-down gesture over the whole view, as the platform's pan recognizer reports it.</summary>
        private static void Pull(View view, PanGestureRecognizer pan)
        {
            var controller = (IPanGestureController)pan;
            controller.SendPanStarted(view, 1);
            controller.SendPan(view, 0, 60, 1);
            controller.SendPan(view, 0, Math.Max(150, view.Height), 1);
            controller.SendPanCompleted(view, 1);
        }

        private void Rows(ListView list, string indent)
        {
            var templated = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            var state = Lists.GetValue(list, l =>
            {
                // New contents show from the top again.
                var created = new ListState();
                templated.CollectionChanged += (s, e) =>
                {
                    if (e.Action == NotifyCollectionChangedAction.Reset)
                        created.Rows = RowsPerScreen;
                };
                return created;
            });
            if (list.IsPullToRefreshEnabled && list.RefreshAllowed)
                Add("refresh", () => ((IListViewController)list).SendRefreshing());
            Add("list", () => state.Rows += RowsPerScreen);
            int global = 0;
            var appearing = new List<Cell>();
            void Row(Cell cell, Action tap)
            {
                if (cell == null)
                    return;
                HeadlessWindow.HookView(cell);
                if (global++ < state.Rows && state.Appeared.Add(cell))
                    appearing.Add(cell);
                int start = text.Length;
                switch (cell)
                {
                    case TextCell textCell:
                        Line(indent + "  ", textCell.Text);
                        if (!string.IsNullOrEmpty(textCell.Detail))
                            Line(indent + "  ", textCell.Detail);
                        break;
                    case ViewCell viewCell:
                        Walk(viewCell.View, indent + "  ");
                        break;
                    case SwitchCell switchCell:
                        Line(indent + "  ", "switch " + switchCell.Text + ": " + (switchCell.On ? "on" : "off"));
                        Add("switch", () => switchCell.On = !switchCell.On, switchCell.Text);
                        break;
                }
                var lines = text.ToString(start, text.Length - start).Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).Select(l => l.Trim()).ToList();
                text.Length = start;
                if (lines.Count == 0)
                    return;
                Line(indent, "• " + string.Join(" | ", lines));
                var texts = lines.Where(l => !l.StartsWith("[")).Select(l => l.Trim('<', '>')).ToList();
                Add("row", tap, new[] { string.Join(" | ", texts) }.Concat(texts).ToArray());
            }
            if (list.IsGroupingEnabled)
            {
                for (int g = 0; g < templated.Count; g++)
                {
                    int group = g;
                    var cells = templated.GetGroup(g);
                    Row(templated[g], () => { });
                    for (int i = 0; i < cells.Count; i++)
                    {
                        int index = i;
                        var cell = cells[i];
                        Row(cell, () => list.NotifyRowTapped(group, index, cell));
                    }
                }
            }
            else
            {
                for (int i = 0; i < templated.Count; i++)
                {
                    int index = i;
                    var cell = templated[i];
                    Row(cell, () => list.NotifyRowTapped(index, cell));
                }
            }
            if (appearing.Count > 0)
            {
                Add("appear", () =>
                {
                    // A cell tells its list itself (ItemAppearing), as the renderers' calls do.
                    foreach (var cell in appearing)
                        cell.SendAppearing();
                });
            }
        }

        /// <summary>CollectionView items: made from the item template as its renderer makes them.</summary>
        private void CollectionItems(ItemsView items, string indent)
        {
            // Every item gets its own view at once and keeps it while it stays in ItemsSource. The
            // CollectionView renderer makes views only for the items in view and reuses them as
            // the list scrolls.
            var made = Items.GetValue(items, i => new Dictionary<object, View>());
            var current = items.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            foreach (var gone in made.Keys.Except(current).ToList())
            {
                items.RemoveLogicalChild(made[gone]);
                made.Remove(gone);
            }
            foreach (var item in current)
            {
                if (!made.TryGetValue(item, out var view))
                {
                    var template = items.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, items) : items.ItemTemplate;
                    view = template?.CreateContent() as View ?? new Label { Text = item?.ToString() };
                    view.BindingContext = item;
                    items.AddLogicalChild(view);
                    HeadlessWindow.HookView(view);
                    made[item] = view;
                }
                Walk(view, indent);
            }
        }
    }

    /// <summary>A command the screen cannot carry out (no such target, wrong form): the user's mistake, not the app's.</summary>
    public sealed class ScreenError : Exception
    {
        public ScreenError(string message) : base(message)
        {
        }
    }
}
