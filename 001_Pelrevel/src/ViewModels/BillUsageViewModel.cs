/*
 * Shows the billed usage of one bill and lets the user switch among bills with a picker. The
 * constructor builds four usage tabs (calls, SMS, data, other) in both TabbedFrame and
 * TempTabbedFrame. It fills the picker with each bill's month name and selects the index of the
 * given bill. When the picker changes, BillDateIndexChangedAsync makes the chosen bill current,
 * drops any date filter and reloads through ReloadAllWithPriority. Loading a tab ends in
 * SetUpTabItemList, which fetches that bill's usage for one tab type on a background thread and
 * either fills the tab or inserts an empty-message cell.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Pelrevel.BusinessLayer.Model;
using Pelrevel.Models;
using Pelrevel.ResX;
using Pelrevel.Views;
using pelrevel.mobile.BusinessLayer;
using Pelrevel.Services;
using SelfServicePCL;
using Pelrevel.Helpers;
using System.Threading.Tasks;
using System.Net.Http;
using Xamarin.Essentials;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
namespace Pelrevel.ViewModels
{
    public class BillUsageViewModel : UsagePageViewModel
    {
        private ObservableCollection<pelrevel.mobile.BusinessLayer.BillItem> _bills = new ObservableCollection<pelrevel.mobile.BusinessLayer.BillItem>();
        public ObservableCollection<pelrevel.mobile.BusinessLayer.BillItem> Bills
        {
            get { return _bills; }
            set
            {
                _bills = value;
                OnPropertyChanged("Bills");
            }
        }

        private ObservableCollection<string> _billDates = new ObservableCollection<string>();
        public ObservableCollection<string> BillDates
        {
            get { return _billDates; }
            set
            {
                _billDates = value;
                OnPropertyChanged("BillDates");
            }
        }

        private long _billId;
        public long BillId
        {
            get { return _billId; }
            set
            {
                _billId = value;
                OnPropertyChanged("BillId");
            }
        }

        /// <summary>
        /// This stays true until BillDateIndexChangedAsync is first called, and that first call
        /// returns without reloading anything.
        /// </summary>
        private bool PickerFirstAppearanceFlag = true;

        public BillUsageViewModel(pelrevel.mobile.BusinessLayer.BillItem billItem, ObservableCollection<pelrevel.mobile.BusinessLayer.BillItem> bills)
        {

            UsageTypes.Add("CALLS", AppResources.CallsBalance);
            UsageTypes.Add("SMS", AppResources.SMSBalance);
            UsageTypes.Add("DATA", AppResources.DataBalance);
            UsageTypes.Add("OTHER", AppResources.OtherBalance);

            // Each usage type gets two separate TabbedFrameItem instances, one in TabbedFrame and
            // one in TempTabbedFrame. Each has its own new filter collections, so editing one
            // item's filters does not change the other.
            foreach (KeyValuePair<string, string> type in UsageTypes)
            {
                TabbedFrame.Add(new TabbedFrameItem
                {
                    Title = type.Value,
                    IsHidable = type.Key == "OTHER" ? true : false,
                    IsVisible = !(type.Key == "OTHER"),
                    Type = type.Key,
                    UsageFilters = new Filters
                    {
                        Origins = new ObservableCollection<RadioCheckOptionViewModel>(),
                        RoamingLocations = new ObservableCollection<CountryViewModel>()
                    }
                });

                TempTabbedFrame.Add(new TabbedFrameItem
                {
                    Title = type.Value,
                    IsHidable = type.Key == "OTHER" ? true : false,
                    IsVisible = !(type.Key == "OTHER"),
                    Type = type.Key,
                    UsageFilters = new Filters
                    {
                        Origins = new ObservableCollection<RadioCheckOptionViewModel>(),
                        RoamingLocations = new ObservableCollection<CountryViewModel>()
                    }
                });
            }


            UsageItem = billItem;
            Bills = bills;
            BillId = billItem.BillId;

            // Dates reads "start - bill date", with each date formatted by ToShortDateString for
            // the current culture.
            string date = billItem.StartingDateTime.ToShortDateString();
            string date1 = billItem.BillDateTime.ToShortDateString();
            Dates = date + " - " + date1;

            IsBalance = false;
            IsBillPickerVisible = true;

            // index follows the position in bills, so SelectedBillDateIndex lines up with the
            // matching BillDates entry. If billItem is not in bills, the index is left unchanged.
            // If it matches more than once, the last match wins.
            int index = 0;
            foreach (var b in bills)
            {
                string dates = b.MonthName;
                BillDates.Add(dates);
                
                if (billItem == b)
                {
                    SelectedBillDateIndex = index;
                }
                index++;
            }

            PreselectedSortIndex = 4;

        }

        public async void BillDateIndexChangedAsync()
        {
            //protections
            if (PickerFirstAppearanceFlag)
            {
                PickerFirstAppearanceFlag = false;
                return;
            }
            
            // An index outside BillDates cannot be used to index Bills below, so nothing happens
            // for it.
            if (SelectedBillDateIndex < 0 || SelectedBillDateIndex >= BillDates.Count)
                //invalid index?
                return;
            
            if (IsFiltered)
            {
                // A start or end date, or both, counts as a single applied filter, so clearing
                // them lowers NoOfFiltersApplied by exactly one. The new bill's period replaces
                // the date range.
                if (FilterStartDate != null || FilterEndDate != null)
                {
                    FilterStartDate = null;
                    FilterEndDate = null;
                    NoOfFiltersApplied--;
                }
            }

            // This must run before UsageItem is replaced: it compares the new bill's start with
            // the current bill's start. For example, switching from a bill that starts in March to
            // one that starts in February sets IsMonthEarlier to true.
            if ((UsageItem as pelrevel.mobile.BusinessLayer.BillItem).StartingDateTime > Bills[SelectedBillDateIndex].StartingDateTime) //Selected past month
            {
                IsMonthEarlier = true;
            }
            else
            {
                IsMonthEarlier = false;
            }

            UsageItem = Bills[SelectedBillDateIndex];
            BillId = Bills[SelectedBillDateIndex].BillId;

            string date = Bills[SelectedBillDateIndex].StartingDateTime.ToShortDateString();
            string date1 = Bills[SelectedBillDateIndex].BillDateTime.ToShortDateString();
            Dates = date + " - " + date1;
            // With filters active, the other filters are kept and the reload applies them. Without
            // filters, the filter count and its badge are reset and the reload runs unfiltered.
            if (IsFiltered)
            {
                FIRSTTIMEFILTERS = true;
                FilterState = 3;
                FirstTimeFiltersCalled = true;
                await ReloadAllWithPriority(CurrentTab, true);
            }
            else
            {
                FIRSTTIMEFILTERS = true;
                FilterState = 0;
                FirstTimeFiltersCalled = true;
                NoOfFiltersApplied = 0;
                IsFiltersNumberVisible = false;
                await ReloadAllWithPriority(CurrentTab, false);
            }
        }

        public override async Task SetUpTabItemList(KeyValuePair<string, string> type, TabbedFrameItem tabitem, bool applyFilter=false, int offset = 0, int limit = 12, bool clearItems = true, bool applySorting = true)
        {
            //init progress indicator
            IsBusy = true;
            await base.SetUpTabItemList(type, tabitem, applyFilter, offset, limit, clearItems, applySorting);

            Pelrevel.BusinessLayer.Model.UsageRecordsWrapper allUsageData = null;
            // The call runs on the thread pool so the UI thread is not blocked. The filter query
            // is built only when applyFilter is true; otherwise an empty string is passed. Sorting
            // is always sent. offset and limit page the results, 12 records by default.
            await Task.Run(() => allUsageData = pelrevel.mobile.BusinessLayer.BusinessManager.GetBilledUsageDetails((long)BillId, type.Key, offset, limit, applyFilter ? SetUpFilterAPI() : "", SetUpSortingAPI()));

            // A null result leaves the tab with an empty-message cell. The filter date presets are
            // then seeded from the current bill's start and bill dates.
            if (allUsageData == null)
            {
                tabitem.UsageFilters.StartDatePreset = (UsageItem as pelrevel.mobile.BusinessLayer.BillItem).StartingDateTime;
                tabitem.UsageFilters.EndDatePreset = (UsageItem as pelrevel.mobile.BusinessLayer.BillItem).BillDateTime;
                InsertEmptyMessageCell(tabitem, type);
            } else
            {
                // offset == 0 tells the setup that this is the first page of results. clearItems
                // decides whether existing rows are replaced.
                SetUpTabsAndFilters(type, tabitem, allUsageData, offset == 0, clearItems);
            }

            //stop progress indicator
            IsBusy = false;
        }
    }
}
