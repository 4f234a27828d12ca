/*
 * Builds a single overview tab, sets App.IsAccountServiceLevelAccessOnly to true and sends the
 * same "Gifting" message as DefaultPopulationStrategy.
 */
using System.Collections.Generic;
using Pelrevel.Views;
using Xamarin.Forms;

namespace Pelrevel
{
    public class ServiceOnlyPopulationStrategy : ITabPopulationStrategy
    {
        public List<Page> GetTabs()
        {
            List<Page> page = new List<Page>();
            page.Add(new OverviewPage());
            App.IsAccountServiceLevelAccessOnly = true;
            
            MessagingCenter.Send<string>("Gift", "Gifting");

            return page;
        }
    }
}
