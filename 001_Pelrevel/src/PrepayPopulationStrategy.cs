/*
 * Builds the tabs for a prepaid account: overview and services, with payments between them unless
 * the payments-tab switch is exactly "Off". Unlike the other strategies, it neither changes
 * App.IsAccountServiceLevelAccessOnly nor sends the "Gifting" message.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Pelrevel.Views;

namespace Pelrevel
{
    public class PrepayPopulationStrategy:ITabPopulationStrategy
    {
        public List<Page> GetTabs()
        {
            List<Page> pages = null;
            if (CoreSettings.Current.FuncSwitchViewPaymentsTabOnOff.Equals("Off"))
            {
                pages = new List<Page>() { new OverviewPage(), new ServicesPage() };
            }
            else
            {
                pages = new List<Page>() { new OverviewPage(), new PaymentsPage(), new ServicesPage() };
            }

            return pages;
        }
    }
}
