/*
 * Builds a tabbed view in which each TabbedFrameItem gets a button in TabsStack and a list view in
 * ListViewLayout, both bound to that same item. Clicking a button recolours the tabs, hides the
 * other lists through their items' ListVisibility, tells the view model which tab index was
 * chosen, and reloads that tab's data once if its ReloadData flag is set. The frame's own
 * BindingContext is cast to ITabFrameViewModel for tab switching and lazy loading of rows. When
 * hosted in a UsagePage, size changes of the list area are passed on to that page.
 */
using Pelrevel.ViewModels;
using System;
using System.Threading.Tasks;
using Pelrevel.Helpers;
using Pelrevel.Controls;
using pelrevel.mobile.BusinessLayer;
using Pelrevel.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelfServicePCL;

namespace Pelrevel.Views.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabbedLayoutFrame : ContentView
    {
        /// <summary>
        /// Stays false until the first AddTab call on this instance, so only the first tab ever
        /// added starts out selected, even across several Create calls.
        /// </summary>
        bool firstAddition;
        /// <summary>
        /// Vertical position of ListViewLayout, refreshed on each of its size changes while the
        /// parent page is a UsagePage.
        /// </summary>
        public double ListViewY;
        public TabbedLayoutFrame()
        {
            InitializeComponent();
            ListViewLayout.SizeChanged += ListView_SizeChanged;
        }

        /// <summary>
        /// Tabs and lists are added in the same order, so the nth button and the nth list share one
        /// item; OnTabClickedAsync turns a button's position into the tab index.
        /// </summary>
        public void Create(System.Collections.ObjectModel.ObservableCollection<TabbedFrameItem> items)
        {
            foreach (var item in items)
            {
                AddTab(item);
                AddList(item);
            }
        }

        /// <summary>
        /// ListViewY is stored before CalculateSlideViewsHeight is called; for other parent pages
        /// nothing happens.
        /// </summary>
        void ListView_SizeChanged(object sender, EventArgs e)
        {
            if (this.GetParentPage() is UsagePage)
            {
                ListViewY = Helper.FindY(ListViewLayout);
                (this.GetParentPage() as UsagePage).CalculateSlideViewsHeight();
            }
        }

        public void AddTab(TabbedFrameItem item)
        {
            var button = new Button();

            button.BindingContext = item;
            button.SetBinding(Button.TextProperty, "Title");
            button.VerticalOptions = LayoutOptions.Center;
            button.HorizontalOptions = LayoutOptions.FillAndExpand;
            if (this.GetParentPage() is IssuesPage)
            {
                button.HorizontalOptions = LayoutOptions.FillAndExpand;
                FirstStack.HorizontalOptions = LayoutOptions.FillAndExpand;
            }
            else
            {
                button.HorizontalOptions = LayoutOptions.Center;
                FirstStack.HorizontalOptions = LayoutOptions.Center;
            }

            // The platform sets the padding to 10 or -10, but a scaled height of 639 or less then
            // overrides it with -20 on any platform.
            double Xdensity = Helper.GetDeviceScaledHeight();
            if (Device.RuntimePlatform == "iOS")
            {
                button.Padding = new Thickness(10, 0, 10, 0);
            }
            else
            {
                button.Padding = new Thickness(-10, 0, -10, 0);
            }
            if (Xdensity <= 639)
            {
                button.Padding = new Thickness(-20, 0, -20, 0);
            }
            button.Margin = 0;
            button.HeightRequest = 100;
            button.Clicked += OnTabClickedAsync;
            button.BorderColor = ColourHelper.TabbedButtonSelectedBackgroundColour;
            button.BorderWidth = 1;
            // Hiding the button temporarily if needed, e.g. an open item with no links.
            // This will also hide the list when the tab is clicked
            var bindingVisible = new Binding("IsVisible");
            bindingVisible.Source = item;
            button.SetBinding(IsVisibleProperty, bindingVisible);
            // The first tab is drawn selected and its list is made visible by setting the item's
            // ListVisibility.
            if (!firstAddition)
            {
                button.BackgroundColor = ColourHelper.TabbedButtonSelectedBackgroundColour;
                button.TextColor = ColourHelper.TabbedButtonTextSelectedColour;

                (button.BindingContext as TabbedFrameItem).ListVisibility = true;
                firstAddition = true;
            }
            else
            {
                button.BackgroundColor = ColourHelper.TabbedButtonDeselectedBackgroundColour;
                button.TextColor = ColourHelper.TabbedButtonTextDeselectedColour;
            }
            TabsStack.Children.Add(button);
        }
        public void AddList(TabbedFrameItem item)
        {
            var listview = new ExpandableCellListView();
            if (this.GetParentPage() is IssuesPage)
            {
                ListViewLayout.Margin = new Thickness(0, 0, 0, 0);
                listview.VerticalOptions = LayoutOptions.Start;
            }
            else
            {
                ListViewLayout.Margin = new Thickness(0, 7.5, 0, 0);
                listview.VerticalOptions = LayoutOptions.FillAndExpand;
            }
            listview.AutomationId = "UsageExpandableCellListView";
            listview.BindingContext = item;
            listview.BackgroundColor = Color.Transparent;
            listview.HasUnevenRows = true;
            listview.IsPullToRefreshEnabled = false;
            // All three bindings resolve against the item, so changing the item's ListVisibility
            // is what shows or hides this list.
            listview.SetBinding(ExpandableCellListView.ItemTemplateProperty, "CellSelector");
            listview.SetBinding(ExpandableCellListView.ItemsSourceProperty, "Items");
            listview.SetBinding(ExpandableCellListView.IsVisibleProperty,
                                            "ListVisibility");
            // Each row that appears is handed to the frame's view model, not to the item, so rows
            // can be loaded lazily.
            listview.ItemAppearing += async (sender, e) =>
            {

                await (BindingContext as ITabFrameViewModel).LazyLoadAsync(e.Item);
            };
            ListViewLayout.Children.Add(listview);
        }
        async void OnTabClickedAsync(object sender, EventArgs e)
        {
            Spinner.IsRunning = true;
            // Expects every child of TabsStack to be a Button whose BindingContext is a
            // TabbedFrameItem.
            foreach (Button item in TabsStack.Children)
            {
                if (sender != item)
                {
                    if ((item.BindingContext as TabbedFrameItem).ListVisibility)
                    {
                        (item.BindingContext as TabbedFrameItem).ListVisibility = false;
                    }
                    item.BackgroundColor = ColourHelper.TabbedButtonDeselectedBackgroundColour;
                    item.TextColor = ColourHelper.TabbedButtonTextDeselectedColour;
                }
                else
                {
                    item.BackgroundColor = ColourHelper.TabbedButtonSelectedBackgroundColour;
                    item.TextColor = ColourHelper.TabbedButtonTextSelectedColour;
                }
            }
            // Counts button positions; for example, clicking the third button calls
            // SetCurrentTab(2).
            int ct = 0;
            foreach (Button button in TabsStack.Children)
            {
                if (sender == button)
                {
                    (BindingContext as ITabFrameViewModel).SetCurrentTab(ct);
                    // A pending reload waits 250 ms, calls OnFirstTab for this item, then clears
                    // the flag so later clicks on the same tab skip the reload.
                    if ((button.BindingContext as TabbedFrameItem).ReloadData)
                    {
                        await Task.Delay(250);
                        (BindingContext as ITabFrameViewModel).OnFirstTab(button.BindingContext as TabbedFrameItem);
                        (button.BindingContext as TabbedFrameItem).ReloadData = false;
                    }
                    (button.BindingContext as TabbedFrameItem).ListVisibility = true;
                }
                ct++;
            }
            // The spinner stays on for the whole switch, including the delay and the reload.
            Spinner.IsRunning = false;
        }

        /// <summary>
        /// Highlights every button whose text equals the given text, but leaves the other buttons'
        /// colours and all list visibility unchanged.
        /// </summary>
        public void OnFirstAppearance(string text)
        {
            foreach (Button button in TabsStack.Children)
            {
                if (button.Text == text)
                {
                    button.BackgroundColor = ColourHelper.TabbedButtonSelectedBackgroundColour;
                    button.TextColor = ColourHelper.TabbedButtonTextSelectedColour;
                }
            }

        }
    }
}
