using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using pelrevel.mobile.BusinessLayer;
using Pelrevel.Helpers;

namespace Pelrevel.Views
{
    /// <summary>
    /// The home tabs. The population strategy follows the signed-in user: only the overview for
    /// service-level access, no bills for an all-prepaid account, else all tabs.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PelrevelTabbedPage : TabbedPage
    {
        /// <summary>
        /// A notification payload handed over at creation, acted on at the first appearance.
        /// </summary>
        private IDictionary<string, object> navigationData;

        public PelrevelTabbedPage(IDictionary<string, object> navigationData)
        {
            InitializeComponent();
            this.navigationData = navigationData;
            PopulateTabs();
        }

        private void PopulateTabs()
        {
            ITabPopulationStrategy strategy;
            if (BusinessManager.GetAuth().Token.ServiceAccessOnly)
            {
                strategy = new ServiceOnlyPopulationStrategy();
            }
            else
            {
                App.IsAccountPrepaid = BusinessManager.GetPersonalDetails().Prepay;
                strategy = App.IsAccountPrepaid ? (ITabPopulationStrategy)new PrepayPopulationStrategy() : new DefaultPopulationStrategy();
            }

            foreach (Page page in strategy.GetTabs())
            {
                Children.Add(page);
                (page as IRefreshablePage)?.RefreshTitleData();
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (navigationData != null)
            {
                var data = navigationData;
                navigationData = null;
                await NavigateToSpecificContent(data);
            }
        }

        /// <summary>
        /// On resume: the shown tab reloads now, the others on their next appearance; then the
        /// pending notification, if any, is followed.
        /// </summary>
        public async Task AllowRefreshTabs(IDictionary<string, object> navigationData)
        {
            foreach (IRefreshablePage page in Children.OfType<IRefreshablePage>())
            {
                page.RefreshTitleData();
                if (page != CurrentPage as IRefreshablePage)
                {
                    page.AllowRefresh();
                }
            }
            if (CurrentPage is IRefreshablePage currentPage)
            {
                await currentPage.RefreshPage();
            }
            if (navigationData != null)
            {
                await NavigateToSpecificContent(navigationData);
            }
        }

        /// <summary>
        /// A "bill-id" payload opens the Bills tab focused on that bill.
        /// </summary>
        public async Task NavigateToSpecificContent(IDictionary<string, object> navigationData)
        {
            if (navigationData.TryGetValue(Constants.BillId, out object billId) && Children.OfType<BillsPage>().FirstOrDefault() is BillsPage billsPage)
            {
                CurrentPage = billsPage;
                await billsPage.viewModel.GetBills(Convert.ToInt32(billId.ToString()));
            }
        }

        /// <summary>
        /// After a service switch: the tabs are built again for the new login.
        /// </summary>
        public void RepopulateTabs()
        {
            Children.Clear();
            PopulateTabs();
        }

        /// <summary>
        /// After a top-up: the overview and services tabs reload when they next appear.
        /// </summary>
        public void RefreshServicesandOverview()
        {
            foreach (Page page in Children.Where(p => p is OverviewPage || p is ServicesPage))
            {
                (page as IRefreshablePage)?.AllowRefresh();
            }
        }

        public void NavigateToPage(Page page)
        {
            if (Children.Contains(page))
            {
                CurrentPage = page;
            }
        }

        public void NavigateToOverviewPage()
        {
            CurrentPage = Children[0];
        }

        public int GetNumberOfTabs()
        {
            return Children.Count;
        }
    }
}
