/*
 * Delays navigation from a tapped notification until the app reports that the tabbed page has
 * loaded. ManageNotif captures the notification payload and waits for one
 * "TabbedPageLoadedforNotifications" message from App. When that message carries true, it hands
 * the payload to NavigatetoSpecificContent, which switches tabs and loads the requested bill.
 */
using static pelrevel.mobile.BusinessLayer.Helper;
using Pelrevel.Views;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Pelrevel
{
	public class NotifManager
	{
		/// <summary>
		/// Indexes into the tabbed page's Children, so bills=1 selects the second tab.
		/// </summary>
		public enum PageNumbers
		{
			overview=0,
			bills=1,
			payments=2,
			services=3
		}
		public void ManageNotif(IDictionary<string, object> data)
		{
			Logger.Info("PelrevelApp", "NotifManager - subscribe for tabbed page loaded message");
			MessagingCenter.Subscribe<App, bool>(this, "TabbedPageLoadedforNotifications", (sender, args) =>
			{
				//Call tabbed page postloaded method  which needs to opened when user clicked on notification
				if (args)
				{
					Logger.Info("PelrevelApp", "NotifManager - navigating by notification data");
					NavigatetoSpecificContent(data);
				}
				Logger.Info("PelrevelApp", "NotifManager - unsubscribe for tabbed page loaded message");
				// Runs whether args is true or false, so the first message always ends the
				// subscription.
				MessagingCenter.Unsubscribe<App, bool>(this, "TabbedPageLoadedforNotifications");
			});
		}

		public async void NavigatetoSpecificContent(IDictionary<string, object> data)
		{
			// Only the "bill-id" key triggers navigation, and any other keys are ignored.
			foreach (var item in data)
			{
				//For Bill page Navigation
				if (item.Key == "bill-id")
				{
					Logger.Info("PelrevelApp", "NotifManager - navigating to bill");

					// Sets CurrentPage to Children[1], which is the bills tab.
					App.CurrentApp.PelrevelTabbedPageInstance.CurrentPage = App.CurrentApp.PelrevelTabbedPageInstance.Children[System.Convert.ToInt32(PageNumbers.bills)];
					if (App.CurrentApp.PelrevelTabbedPageInstance.CurrentPage is BillsPage)
                    {
						// The value goes through ToString, so "42" loads bill 42, and a
						// non-numeric value makes Convert.ToInt32 throw.
						await (App.CurrentApp.PelrevelTabbedPageInstance.CurrentPage as BillsPage).viewModel.GetBills(System.Convert.ToInt32(item.Value.ToString()));
					}
					
				}
			}
		}
	}
}
