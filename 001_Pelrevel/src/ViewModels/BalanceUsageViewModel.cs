/*
 * Builds the usage page for one balance of one service, showing usage types as tabs whose order
 * depends on the balance's unit system. The constructor fills the usage types, then creates two
 * parallel tab lists from them and stores the service and balance identifiers. Each tab load runs
 * the base setup first, then fetches one page of balance usage records for that tab's type on a
 * background task, passing filter and sorting strings. An empty result shows an empty-message cell
 * with a date range from the balance start to today; otherwise the records go to the shared
 * tab-and-filter setup.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Pelrevel.ResX;
using pelrevel.mobile.BusinessLayer;
using Pelrevel.BusinessLayer;
using Pelrevel.BusinessLayer.Model;
using Pelrevel.Helpers;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace Pelrevel.ViewModels
{
    public class BalanceUsageViewModel : UsagePageViewModel
    {
        /// <summary>
        /// Identifiers sent with every usage request in SetUpTabItemList; both are set once in the
        /// constructor.
        /// </summary>
        private string _balanceUid;
        private string _serviceUid;

        public string BalanceUid
        {
            get
            {
                return _balanceUid;
            }
            set
            {
                _balanceUid = value;
                OnPropertyChanged(nameof(BalanceUid));
            }
        }

        public string ServiceUid
        {
            get
            {
                return _serviceUid;
            }
            set
            {
                _serviceUid = value;
                OnPropertyChanged(nameof(ServiceUid));
            }
        }

        public BalanceUsageViewModel(pelrevel.mobile.BusinessLayer.BalanceItem balanceItem, pelrevel.mobile.BusinessLayer.ServiceItem serviceItem)
        {
            // The case puts the type matching the unit system first, so its tab becomes the
            // visible one; an unlisted code adds no usage types and so creates no tabs.
            switch (balanceItem.UnitSystemCd)
            {
                case "TIME":
                    {
                        UsageTypes.Add("CALLS", AppResources.CallsBalance);
                        UsageTypes.Add("SMS", AppResources.SMSBalance);
                        UsageTypes.Add("DATA", AppResources.DataBalance);
                        UsageTypes.Add("OTHER", AppResources.OtherBalance);
                    }
                    break;
                case "DATAVOLUME":
                    {
                        UsageTypes.Add("DATA", AppResources.DataBalance);
                        UsageTypes.Add("CALLS", AppResources.CallsBalance);
                        UsageTypes.Add("SMS", AppResources.SMSBalance);
                        UsageTypes.Add("OTHER", AppResources.OtherBalance);

                    }
                    break;
                case "QUANTITY":
                    {
                        UsageTypes.Add("SMS", AppResources.SMSBalance);
                        UsageTypes.Add("CALLS", AppResources.CallsBalance);
                        UsageTypes.Add("DATA", AppResources.DataBalance);
                        UsageTypes.Add("OTHER", AppResources.OtherBalance);
                    }
                    break;
                case "MONEY":
                    {
                        UsageTypes.Add("CALLS", AppResources.CallsBalance);
                        UsageTypes.Add("SMS", AppResources.SMSBalance);
                        UsageTypes.Add("DATA", AppResources.DataBalance);
                        UsageTypes.Add("OTHER", AppResources.OtherBalance);
                    }
                    break;
            }
            IsBalance = true;

            // Only the first entry enumerated is visible and cannot be hidden; for "DATAVOLUME"
            // that is the Data tab, while Calls, SMS and Other start hidden and hidable.
            foreach (KeyValuePair<string, string> kvp in UsageTypes)
            {
                TabbedFrame.Add(new TabbedFrameItem { Title = kvp.Value, IsHidable = !Equals(kvp, UsageTypes.First()), IsVisible = Equals(kvp, UsageTypes.First()), Type = kvp.Key, UsageFilters = new Filters() { Origins = new ObservableCollection<RadioCheckOptionViewModel>(), RoamingLocations = new ObservableCollection<CountryViewModel>() } });
                // TempTabbedFrame gets separate item objects with their own filter collections, so
                // changing a filter in one list does not change the other.
                TempTabbedFrame.Add(new TabbedFrameItem { Title = kvp.Value, IsHidable = !Equals(kvp, UsageTypes.First()), IsVisible = Equals(kvp, UsageTypes.First()), Type = kvp.Key, UsageFilters = new Filters() { Origins = new ObservableCollection<RadioCheckOptionViewModel>(), RoamingLocations = new ObservableCollection<CountryViewModel>() } });
            }

            // UsageItem keeps the balance so a later empty result can read its start date.
            UsageItem = balanceItem;
            ServiceUid = serviceItem.ServiceUid;
            BalanceUid = balanceItem.UniqueId;
            HeaderText = balanceItem.BalanceDescription;
            PreselectedSortIndex = 4;
        }

        public override async Task SetUpTabItemList(KeyValuePair<string, string> type, TabbedFrameItem tabitem, bool applyFilter = false, int offset = 0, int limit = 12, bool clearItems = true, bool applySorting = true)
        {
            IsBusy = true;

            // The base setup runs before the fetch, so its work on the tab is done before records
            // are added.
            await base.SetUpTabItemList(type, tabitem, applyFilter, offset, limit, clearItems, applySorting);

            UsageRecordsWrapper allUsageData = null;
            // The blocking business call runs on a worker task, keeping the UI thread responsive;
            // filters are sent only when applyFilter is set, while sorting is always sent.
            await System.Threading.Tasks.Task.Run(() => allUsageData = BusinessManager.GetBalanceUsageDetails(ServiceUid, BalanceUid, type.Key, offset, limit,
                applyFilter ? SetUpFilterAPI() : "", SetUpSortingAPI()));

            if (allUsageData == null)
            {
                // The cast holds because the constructor stores a BalanceItem in UsageItem.
                var startdate = ((pelrevel.mobile.BusinessLayer.BalanceItem)UsageItem).StartDate;
                var enddate = DateTime.Today;
                tabitem.UsageFilters.StartDatePreset = startdate;
                tabitem.UsageFilters.EndDatePreset = enddate;
                // With a start date one week back, Dates shows that date, a dash and today, both
                // in short date format.
                Dates = startdate.ToShortDateString() + " - " + enddate.ToShortDateString();
                InsertEmptyMessageCell(tabitem, type);
            }
            else
            {
                // Passing offset == 0 tells the setup whether this is the first page (a fresh
                // load) or a later page.
                SetUpTabsAndFilters(type, tabitem, allUsageData, offset == 0, clearItems);
            }
            IsBusy = false;
        }
    }
}
