// The part of a phone's renderers that the app can observe, without drawing anything: every element that
// joins the tree is platform-enabled (layout and DisplayAlert depend on it), the page on screen is laid
// out at 360x640, Appearing/Disappearing follow it (first show, tab switch, push, pop, modal, detail
// change), alerts and action sheets wait for the user's answer, and web views load their pages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Pelrevel.Headless
{
    /// <summary>An alert or action sheet on screen, waiting for the user's answer.</summary>
    public sealed class Dialog
    {
        public string Title { get; internal set; }
        public string Message { get; internal set; }
        public List<string> Buttons { get; internal set; }
        internal Action<string> Answer;   // a button's text (any text when there are no buttons), or null when dismissed with back
    }

    public static class HeadlessWindow
    {
        public static readonly Size ScreenSize = new Size(360, 640);
        private static readonly ConditionalWeakTable<Element, object> Hooked = new ConditionalWeakTable<Element, object>();
        private static readonly object Subscriber = new object();
        private static readonly List<string> Notes = new List<string>();

        public static Application App { get; private set; }

        /// <summary>Set when the app closes itself (ITerminateApp, Application.Quit).</summary>
        public static bool Closed { get; internal set; }

        internal static void Close()
        {
            Closed = true;
            Note("the app closed itself");
        }

        /// <summary>Alerts and action sheets in the order they came; the first one is on top.</summary>
        public static List<Dialog> Dialogs { get; } = new List<Dialog>();

        /// <summary>A passing message for the screen (toast, opened address): shown until the next command.</summary>
        public static void Note(string text)
        {
            lock (Notes)
                Notes.Add(text);
        }

        internal static List<string> PeekNotes()
        {
            lock (Notes)
                return Notes.ToList();
        }

        internal static void ClearNotes()
        {
            lock (Notes)
                Notes.Clear();
        }

        /// <summary>
        /// A question the device asks the user (fingerprint prompt, contact picker), shown like an alert; waits on the
        /// calling worker thread for the answer: one of <paramref name="choices"/> (any text when none), or null for back.
        /// </summary>
        public static string Ask(string question, params string[] choices)
        {
            var answer = new System.Threading.Tasks.TaskCompletionSource<string>();
            HeadlessPlatform.Ui.Post(_ => Dialogs.Add(new Dialog { Title = question, Buttons = choices.ToList(), Answer = answer.SetResult }), null);
            return answer.Task.GetAwaiter().GetResult();
        }

        /// <summary>What LoadApplication does on a phone: shows the app's main page. Call on the UI thread.</summary>
        public static void Attach(Application app)
        {
            App = app;
            Closed = false;
            Hooked.Clear();
            Dialogs.Clear();
            MessagingCenter.Unsubscribe<Page, AlertArguments>(Subscriber, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(Subscriber, Page.ActionSheetSignalName);
            // As Android's popup manager, only a page that still has its renderer (in the app's tree) shows an alert.
            MessagingCenter.Subscribe<Page, AlertArguments>(Subscriber, Page.AlertSignalName, (page, a) =>
            {
                if (InApp(page))
                    Dialogs.Add(new Dialog
                    {
                        Title = a.Title,
                        Message = a.Message,
                        Buttons = new[] { a.Accept, a.Cancel }.Where(b => b != null).ToList(),
                        Answer = answer => a.SetResult(answer != null && answer == a.Accept)
                    });
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Subscriber, Page.ActionSheetSignalName, (page, a) => Dialogs.Add(new Dialog
            {
                Title = a.Title,
                Buttons = new[] { a.Destruction }.Concat(a.Buttons).Concat(new[] { a.Cancel }).Where(b => b != null).ToList(),
                Answer = answer => a.SetResult(answer ?? a.Cancel)
            }));

            HookTree(app);
            app.PropertyChanging += (s, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage) && app == App)
                    Disappear(app.MainPage);
            };
            app.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName != nameof(Application.MainPage) || app != App || app.MainPage == null)
                    return;
                HookTree(app.MainPage);   // Application adds its main page without raising DescendantAdded
                Show(app.MainPage);
            };
            app.ModalPushing += (s, e) => Disappear(TopPage());
            app.ModalPushed += (s, e) =>
            {
                HookTree(e.Modal);
                Show(e.Modal);
            };
            app.ModalPopped += (s, e) =>
            {
                Disappear(e.Modal);
                Show(TopPage());
            };
            Show(app.MainPage);
        }

        private static bool InApp(Element page)
        {
            while (page.Parent != null)
                page = page.Parent;
            return page == App || (page is Page modal && App?.MainPage?.Navigation.ModalStack.Contains(modal) == true);
        }

        /// <summary>The top modal page, else the main page.</summary>
        public static Page TopPage() => App?.MainPage?.Navigation.ModalStack.LastOrDefault() ?? App?.MainPage;

        /// <summary>The pages on screen from <paramref name="page"/> down: through navigation stacks, tabs and detail.</summary>
        public static List<Page> Chain(Page page)
        {
            var chain = new List<Page>();
            for (; page != null; page = Shown(page))
                chain.Add(page);
            return chain;
        }

        /// <summary>
        /// The page a container shows. A navigation page shows the top of its stack, as its renderer does, even
        /// where its CurrentPage says otherwise (a page pushed while the root was still being added).
        /// </summary>
        public static Page Shown(Page container)
        {
            switch (container)
            {
                case NavigationPage nav: return nav.Navigation.NavigationStack.LastOrDefault();
                case FlyoutPage flyout: return flyout.Detail;
                case IPageContainer<Page> tabs: return tabs.CurrentPage;
                default: return null;
            }
        }

        /// <summary>Lays out the pages on screen again, as a platform does after a change.</summary>
        public static void Relayout()
        {
            var top = TopPage();
            if (top == null)
                return;
            top.Layout(new Rectangle(Point.Zero, ScreenSize));
            foreach (var page in Chain(top))
                page.ForceLayout();
        }

        private static void Show(Page page)
        {
            if (page == null || !IsShown(page))
                return;
            page.Layout(new Rectangle(Point.Zero, ScreenSize));
            foreach (var shown in Chain(page))
                shown.SendAppearing();
        }

        private static void Disappear(Page page)
        {
            if (page == null)
                return;
            foreach (var shown in Enumerable.Reverse(Chain(page)))
                shown.SendDisappearing();
        }

        private static void Switch(Page from, Page to)
        {
            Disappear(from);
            Show(to);
        }

        /// <summary>True when every container above the page shows it.</summary>
        private static bool IsShown(Page page)
        {
            for (Element child = page, parent = page.Parent; parent != null; child = parent, parent = parent.Parent)
            {
                if (parent is Application)
                    return child == TopPage();
                if (parent is Page container && Shown(container) != child)
                    return false;
            }
            return false;
        }

        private static void HookTree(Element root)
        {
            root.DescendantAdded += (s, e) => Hook(e.Element);
            Hook(root);
            foreach (var element in ((IElementController)root).Descendants())
                Hook(element);
        }

        /// <summary>What creating a renderer for the element does.</summary>
        internal static void Hook(Element element)
        {
            if (!Hooked.TryAdd(element, null))
                return;
            if (element is VisualElement visual)
                visual.IsPlatformEnabled = true;
            switch (element)
            {
                case NavigationPage nav:
                    nav.Pushed += (s, e) => Switch(nav.Navigation.NavigationStack.Reverse().Skip(1).FirstOrDefault(), e.Page);
                    nav.Popped += (s, e) => Switch(e.Page, Shown(nav));
                    nav.PoppedToRoot += (s, e) => Switch(((PoppedToRootEventArgs)e).PoppedPages.LastOrDefault(), nav.RootPage);
                    break;
                case MultiPage<Page> tabs:
                    var previous = tabs.CurrentPage;
                    tabs.PropertyChanging += (s, e) =>
                    {
                        if (e.PropertyName == nameof(tabs.CurrentPage))
                            previous = tabs.CurrentPage;
                    };
                    tabs.CurrentPageChanged += (s, e) => Switch(previous, tabs.CurrentPage);
                    break;
                case FlyoutPage flyout:
                    // Where the renderer puts the menu and the detail; the page lays them out there.
                    ((IFlyoutPageController)flyout).FlyoutBounds = new Rectangle(0, 0, ScreenSize.Width * 0.8, ScreenSize.Height);
                    ((IFlyoutPageController)flyout).DetailBounds = new Rectangle(Point.Zero, ScreenSize);
                    var detail = flyout.Detail;
                    flyout.PropertyChanging += (s, e) =>
                    {
                        if (e.PropertyName == nameof(FlyoutPage.Detail))
                            detail = flyout.Detail;
                    };
                    flyout.PropertyChanged += (s, e) =>
                    {
                        if (e.PropertyName == nameof(FlyoutPage.Detail))
                            Switch(detail, flyout.Detail);
                    };
                    break;
                case WebView web:
                    Web.Attach(web);
                    break;
                case Pelrevel.Controls.HybridWebView hybrid:
                    Web.Attach(hybrid);
                    break;
            }
        }

        /// <summary>Hooks a view the host makes itself (cells, CollectionView items) and everything in it.</summary>
        internal static void HookView(Element view)
        {
            if (Hooked.TryGetValue(view, out _))
                return;
            HookTree(view);
        }
    }
}
