/*
 * Loads the account's bills on a background thread and flattens each bill into a header row
 * followed by its detail rows, all in one bound list. A bill is opened or closed by walking from
 * its header to the next header. The refresh command and FetchAllData both use LoadBills; the only
 * difference is whether the busy indicator shows.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter.Crashes;
using pelrevel.mobile;
using pelrevel.mobile.BusinessLayer;
using Xamarin.Forms;

namespace Pelrevel.ViewModels
{
    /// <summary>
    /// Backs the bills tab: per bill a header row, followed by its categories, the PDF row (when the
    /// bill has one) and the usage row, which show while the header is open.
    /// </summary>
    public class BillsViewModel : BaseViewModel, IRefreshableViewModel
    {
        private readonly INavigation _navigation;
        private readonly ICommand _headerClickCommand;
        private bool _isRefreshing;
        private string _refreshText = string.Empty;
        private bool _noBillsVisible;
        /// <summary>
        /// Zero until GetBills sets it, and nothing here clears it.
        /// </summary>
        private long _openBillId;

        public BillsViewModel(INavigation navigation)
        {
            _navigation = navigation;
            // One command instance is shared by every header row that ShowBills creates.
            _headerClickCommand = new Command<BillItemViewModel>(ToggleBill);
        }

        public ObservableCollection<object> Items { get; } = new ObservableCollection<object>();

        public bool NoBillsVisible
        {
            get { return _noBillsVisible; }
            set
            {
                _noBillsVisible = value;
                OnPropertyChanged(nameof(NoBillsVisible));
            }
        }

        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set
            {
                _isRefreshing = value;
                OnPropertyChanged(nameof(IsRefreshing));
            }
        }

        public ICommand RefreshCommand => new Command(async () =>
        {
            // Set before loading so LoadBills treats this as a pull-to-refresh and leaves IsBusy
            // off, unless the first load has not finished yet.
            IsRefreshing = true;
            await FetchAllData();
            IsRefreshing = false;
        });

        public string RefreshText
        {
            get { return _refreshText; }
            set
            {
                _refreshText = value;
                OnPropertyChanged(nameof(RefreshText));
            }
        }

        public Task FetchAllData()
        {
            return LoadBills();
        }

        /// <summary>
        /// Shows the bill with billId opened (a notification's bill); later reloads keep it open.
        /// </summary>
        public Task GetBills(int billId)
        {
            _openBillId = billId;
            return LoadBills();
        }

        /// <summary>
        /// When the call fails the previous list stays.
        /// </summary>
        private async Task LoadBills()
        {
            // The busy indicator shows on a normal load, and on the first load even when a pull
            // started it; a later pull shows only the refresh spinner.
            if (FirstAppearanceFlag || !IsRefreshing)
            {
                IsBusy = true;
            }
            ObservableCollection<BillItem> bills = null;
            try
            {
                bills = await Task.Run(() => BusinessManager.GetBills());
            }
            catch (ApiCallFailedException e)
            {
                // Only ApiCallFailedException is caught and reported; bills stays null, so Items
                // is not touched.
                Crashes.TrackError(e, new Dictionary<string, string>
                {
                    { "Type", "ApiCallFailedException" },
                    { "Reason", "Could not fetch bills data from API." },
                });
            }
            if (bills != null)
            {
                // The list is bound, so it changes on the main thread.
                await Device.InvokeOnMainThreadAsync(() =>
                {
                    ShowBills(bills);
                    // The first header whose bill id equals _openBillId, if any; with no match, no
                    // bill is opened.
                    var header = Items.OfType<BillItemViewModel>().FirstOrDefault(x => x.Bill.BillId == _openBillId);
                    if (header != null)
                    {
                        ToggleBill(header);
                    }
                });
            }
            // Updated whether or not the call succeeded.
            RefreshText = RefreshManager.GetLastRefreshStringFormatted(StateInformation.RefreshType.Bills);
            IsBusy = false;
        }

        private void ShowBills(ObservableCollection<BillItem> bills)
        {
            // Every row is replaced by a new view model; only the bill matching _openBillId is
            // toggled again by LoadBills.
            Items.Clear();
            foreach (BillItem bill in bills)
            {
                // Header first, then its rows: ToggleBill relies on this order and treats
                // everything up to the next header as belonging to this bill.
                Items.Add(new BillItemViewModel(bill) { HeaderClickCommand = _headerClickCommand });
                foreach (BillCategory category in bill.Categories)
                {
                    Items.Add(new BillCategoryViewModel(category));
                }
                if (bill.IsPdfAvailable)
                {
                    Items.Add(new BillPDFViewModel(bill.BillId));
                }
                // The usage row is added only when the switch is exactly "On", and it gets the
                // whole bills list, not only this bill.
                if (CoreSettings.Current.FuncSwitchViewUsageOnOff.Equals("On"))
                {
                    Items.Add(new BillUsageIconLabelViewModel(_navigation, bill, bills));
                }
            }
            NoBillsVisible = bills.Count == 0;
        }

        /// <summary>
        /// Opens or closes the rows below a bill's header, up to the next header.
        /// </summary>
        private void ToggleBill(BillItemViewModel header)
        {
            // Starts just after the header and stops at the next header or the end. Example: for
            // Items H1, C1, P1, H2, C2, toggling H1 flips C1 and P1 and stops at H2. If the header
            // is not in Items, IndexOf gives -1 and the walk starts at index 0, which after
            // ShowBills is a header, so nothing flips.
            for (int i = Items.IndexOf(header) + 1; i < Items.Count && !(Items[i] is BillItemViewModel); i++)
            {
                if (Items[i] is BillCategoryViewModel category)
                {
                    category.IsBillCategoryVisible = !category.IsBillCategoryVisible;
                }
                else if (Items[i] is IconLabelViewModel row)
                {
                    row.IsViewVisible = !row.IsViewVisible;
                }
            }
        }
    }
}
