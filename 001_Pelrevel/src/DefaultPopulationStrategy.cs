/*
 * Builds the tabs for a regular account: overview, bills and services, with payments inserted
 * before services unless the payments-tab switch is exactly "Off".
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Pelrevel.Views;

namespace Pelrevel
{
    public class DefaultPopulationStrategy : ITabPopulationStrategy
    {
        public List<Page> GetTabs()
        {
            List<Page> pages = null;
            if (CoreSettings.Current.FuncSwitchViewPaymentsTabOnOff.Equals("Off"))
            {
                pages = new List<Page>() { new OverviewPage(), new BillsPage(), new ServicesPage() };
            }
            else
            {
                pages = new List<Page>() { new OverviewPage(), new BillsPage(), new PaymentsPage(), new ServicesPage() };
            }

            // Clears the service-only flag that ServiceOnlyPopulationStrategy may have set.
            App.IsAccountServiceLevelAccessOnly = false;

            // Sends the "Gifting" message with "Gift" as sender, as ServiceOnlyPopulationStrategy
            // does.
            MessagingCenter.Send<string>("Gift", "Gifting");

            return pages;
        }
    }
}
