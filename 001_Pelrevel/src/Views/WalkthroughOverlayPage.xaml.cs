/*
 * Shows a transparent walkthrough overlay page that steps through highlighted items and places
 * their title, description, "n of total" counter and dismiss button. A master walkthrough page,
 * found among the navigation page's children, owns the sequence: taps and left swipes ask it for
 * the next item, right swipes for the previous one, and Dismiss pops it and this modal. It calls
 * back into Draw for each item, which masks a tab-bar corner or a laid-out view, or asks the
 * master to skip a hidden view. DrawText and DrawRectText then position the text block using the
 * counter values that Draw stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using static Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;
using pelrevel.mobile.BusinessLayer;
using Pelrevel.Controls;
using Xamarin.Essentials;
using Pelrevel.Models;
using Pelrevel.ResX;

namespace Pelrevel.Views
{
    public partial class WalkthroughOverlayPage : ContentPage, IWalkthroughPage, ISwipeCallBack
    {
		/// <summary>
		/// One-based index of the item being shown, set by Draw and read by the text methods.
		/// </summary>
		int currentItem;
        int totalItems;
		public NavigationPage navigationRef;

		/// <summary>
		/// The navigation reference is kept so every gesture handler can locate the master
		/// walkthrough page through it.
		/// </summary>
		public WalkthroughOverlayPage(NavigationPage navigationReference)
        {
            InitializeComponent();
            BackgroundColor = Color.Transparent;
            IsVisible = true;
            Handler.IsVisible = true;
			navigationRef = navigationReference;
			On<iOS>().SetUseSafeArea(true);

			var tapGestureRecognizer = new TapGestureRecognizer();
			tapGestureRecognizer.Tapped += TapGestureRecognizer_Tapped;
			// A tap anywhere on the overlay advances the walkthrough.
			WalkthroughOverlay.GestureRecognizers.Add(tapGestureRecognizer);
            DismissButton.Clicked += DismissButton_Pressed;

            var swipeListener = new SwipeListener(WalkthroughOverlay, this);
		}

		/// <summary>
		/// Pops the master's walkthrough page first, then this modal page; if no master is found
		/// only the modal pop happens.
		/// </summary>
		void DismissButton_Pressed(object sender, EventArgs e)
		{
			(GetMasterWalkthrough(navigationRef) as MasterWalkthroughPage)?.PopWalkthroughPage();
			Navigation.PopModalAsync();
		}

		void TapGestureRecognizer_Tapped(object sender, EventArgs e)
		{
            (GetMasterWalkthrough(navigationRef) as MasterWalkthroughPage)?.NextItem(true);
		}

		/// <summary>
		/// Returns an empty list when the token is service-access only; otherwise three items in a
		/// fixed order: services, account in the top-right corner, menu in the top-left corner.
		/// </summary>
		public List<object> GetWalkthroughItems()
		{
			List<object> walkthroughViews = new List<object>();

			//Only add items if not using service access only
			if (!BusinessManager.GetAuth(true).Token.ServiceAccessOnly)
			{
                var navTabbedItem = new OverlayWalkthroughItem(AppResources.WalkthroughServices, AppResources.WalkthroughServicesDescr, WalkthroughHandler.TabbedPageCorners.Services);
                walkthroughViews.Add(navTabbedItem);

				string accountViewDescription = AppResources.WalkThroughAccountViewDescr;

				//If different account section options are on, use the alt description
				if (CoreSettings.Current.FuncSwitchBillDeliveryOnOffReadOnly.Equals("On") || CoreSettings.Current.FuncSwitchContactNumbersOnOffReadOnly.Equals("On")
				   || CoreSettings.Current.FuncSwitchMarketingConsentOnOffReadOnly.Equals("On"))
				{
					accountViewDescription = AppResources.WalkthroughAccountDescr;
				}

				var accountTabbedItem = new OverlayWalkthroughItem(AppResources.WalkthroughAccount, accountViewDescription, WalkthroughHandler.TabbedPageCorners.TopRight);
				walkthroughViews.Add(accountTabbedItem);

				var menuTabbedItem = new OverlayWalkthroughItem(AppResources.WalkthroughMenu, AppResources.WalkthroughMenuDescr, WalkthroughHandler.TabbedPageCorners.TopLeft);
				walkthroughViews.Add(menuTabbedItem);
			}

			return walkthroughViews;
		}

        //Cast walkthroughItem to type wanted
        public void Draw(object walkthroughItem, int item, int all)
        {
            // The index arrives zero-based; for example item 0 of all 3 gives a counter of "1",
            // later shown as 1, the Of resource text, and 3.
            currentItem = item + 1;
            totalItems = all;

            // Overlay items and view items are checked separately, so an object of neither type
            // draws nothing.
            if (walkthroughItem is OverlayWalkthroughItem)
            {
                Handler.DrawTabbedBarMask(walkthroughItem as OverlayWalkthroughItem);
            }

            if (walkthroughItem is WalkthroughItem) {
                if ((walkthroughItem as WalkthroughItem).View.IsVisible)
                {
                    // A width or height of -1 means the view has not been laid out yet, so drawing
                    // waits for its first size change.
                    if ((walkthroughItem as WalkthroughItem).View.Height == -1 || (walkthroughItem as WalkthroughItem).View.Width == -1)
					{
						EventHandler sizeChangedHandler = null;
						// The handler removes itself before redrawing, so it runs once and the
						// retried Draw sees the real size.
						sizeChangedHandler = (object sender, EventArgs args) =>
						{
							(walkthroughItem as WalkthroughItem).View.SizeChanged -= sizeChangedHandler;
							Draw(walkthroughItem, item, all);
						};
						(walkthroughItem as WalkthroughItem).View.SizeChanged += sizeChangedHandler;
                        return;
					}
	                Handler.RedrawMask(walkthroughItem as WalkthroughItem);
                }
                else
                {
                    (GetMasterWalkthrough(navigationRef) as MasterWalkthroughPage)?.SkipItem();
                }
            }
        }

		public void DrawText(string name, string description, float x, float y, float buttonX, float buttonY, bool carousel)
        {
            // Carousel mode ignores the passed positions and pins the text block and button to
            // fixed proportional spots along the bottom.
            if (carousel)
            {
                NameLabel.Text = name;
                DescriptionLabel.Text = description;
                IndicatorLabel.Text = currentItem + " " + AppResources.Of + " " + totalItems;
                AbsoluteLayout.SetLayoutBounds(DetailStack, new Rectangle(0.15, 1, 0.8, 0.3));
                AbsoluteLayout.SetLayoutFlags(DetailStack, AbsoluteLayoutFlags.All);

                AbsoluteLayout.SetLayoutBounds(DismissButton, new Rectangle(0.5, 1, 0.2, 0.2));
                AbsoluteLayout.SetLayoutFlags(DismissButton, AbsoluteLayoutFlags.All);
            }
            else
            {
                NameLabel.Text = name;
            DescriptionLabel.Text = description;
            IndicatorLabel.Text = currentItem + " " + AppResources.Of + " " + totalItems;
            // With AbsoluteLayoutFlags.All all four values are proportions of the layout, so x and
            // y are fractions, not pixels.
            AbsoluteLayout.SetLayoutBounds(DetailStack, new Rectangle(x, y, 0.8, 0.4));
            AbsoluteLayout.SetLayoutFlags(DetailStack, AbsoluteLayoutFlags.All);

            AbsoluteLayout.SetLayoutBounds(DismissButton, new Rectangle(buttonX, buttonY, 0.2, 0.2));
            AbsoluteLayout.SetLayoutFlags(DismissButton, AbsoluteLayoutFlags.All);
            }

        }

        public void DrawRectText(string name, string description, float y)
        {
            NameLabel.Text = name;
            DescriptionLabel.Text = description;
            IndicatorLabel.Text = currentItem + " " + AppResources.Of + " " + totalItems;
            AbsoluteLayout.SetLayoutBounds(DetailStack, new Rectangle(0.15, y, 0.8, 0.4));
            AbsoluteLayout.SetLayoutFlags(DetailStack, AbsoluteLayoutFlags.All);

            // The button sits 0.175 below the text block's y; for y = 0.5 it lands at 0.675.
            AbsoluteLayout.SetLayoutBounds(DismissButton, new Rectangle(0.5, (y+0.175), 0.2, 0.1));
            AbsoluteLayout.SetLayoutFlags(DismissButton, AbsoluteLayoutFlags.All);
        }

        /// <summary>
        /// Returns the first MasterWalkthroughPage child, or null when the reference is null or
        /// holds none; callers use ?. so a missing master makes the gesture do nothing.
        /// </summary>
        public Page GetMasterWalkthrough(NavigationPage navigationPage)
		{
			if (navigationPage != null)
			{
				foreach (Element page in navigationPage.InternalChildren)
				{
					if (page is MasterWalkthroughPage)
					{
						return page as MasterWalkthroughPage;
					}
				}
			}
			return null;
		}

        /// <summary>
        /// A left swipe advances with false, where a tap passes true.
        /// </summary>
        public void onLeftSwipe(View view)
		{
			(GetMasterWalkthrough(navigationRef) as MasterWalkthroughPage)?.NextItem(false);
		}

        public void onRightSwipe(View view)
		{
			(GetMasterWalkthrough(navigationRef) as MasterWalkthroughPage)?.PreviousItem();
		}

		/// <summary>
		/// Vertical swipes and unrecognised gestures are accepted but do nothing.
		/// </summary>
		public void onTopSwipe(View view)
		{

		}

        public void onBottomSwipe(View view)
		{

		}

        public void onNothingSwiped(View view)
		{

		}
    }
}
