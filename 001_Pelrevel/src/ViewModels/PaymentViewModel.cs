/*
 * Drives the payments screen. FetchAllData runs on a background task, loading the payment list and
 * outstanding balance from BusinessManager and the last-refresh text from RefreshManager. The list
 * and balance labels are pushed back onto the UI thread through Device.BeginInvokeOnMainThread. A
 * pull-to-refresh goes through RefreshCommand, which holds IsRefreshing true for the whole fetch
 * so IsBusy is not raised as well. The pay button navigates to MakePaymentPage, and its visibility
 * comes from the balance and two feature switches.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using pelrevel.mobile;
using pelrevel.mobile.BusinessLayer;
using Xamarin.Forms;
using Microsoft.AppCenter.Crashes;

namespace Pelrevel.ViewModels
{
    public class PaymentViewModel : BaseViewModel, IRefreshableViewModel
    {
        private string _oustandingAmountLabel = string.Empty;
        private string _oustandingAmountValueLabel = string.Empty;
        private string _lastRefreshDateLabel = string.Empty;
        private string _buttonText = string.Empty;
        private bool _paymentsBalanceVisisbility = true;
        private string _refreshText = string.Empty;
        public string OustandingAmountLabel
        {
            get { return _oustandingAmountLabel; }
            set
            {
                _oustandingAmountLabel = value;
                OnPropertyChanged(nameof(OustandingAmountLabel));
            }
        }

        public string OustandingAmountValueLabel
        {
            get { return _oustandingAmountValueLabel; }
            set
            {
                _oustandingAmountValueLabel = value;
                OnPropertyChanged(nameof(OustandingAmountValueLabel));
            }
        }

        public string LastRefreshDateLabel
        {
            get { return _lastRefreshDateLabel; }
            set
            {
                _lastRefreshDateLabel = value;
                OnPropertyChanged(nameof(LastRefreshDateLabel));
            }
        }

        public string ButtonText
        {
            get { return _buttonText; }
            set
            {
                _buttonText = value;
                OnPropertyChanged(nameof(ButtonText));
            }
        }

        private bool _paymentButtonVisible = false;
        public bool PaymentButtonVisible
        {
            get { return _paymentButtonVisible; }
            set
            {
                _paymentButtonVisible = value;
                OnPropertyChanged(nameof(PaymentButtonVisible));
            }
        }

        public ICommand PaymentButtonCommand { get; }

        public bool PaymentsBalanceVisisbility
        {
            get { return _paymentsBalanceVisisbility; }
            set
            {
                _paymentsBalanceVisisbility = value;
                OnPropertyChanged(nameof(PaymentsBalanceVisisbility));
            }
        }

        /// <summary>
        /// Holds PaymentItem rows, or a single EmptyCellViewModel placeholder when there are none,
        /// which is why the element type is object.
        /// </summary>
        public ObservableCollection<object> Payments { get; set; } = new ObservableCollection<object>();

        private bool _isRefreshing;

        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set
            {
                _isRefreshing = value;
                OnPropertyChanged(nameof(IsRefreshing));
            }
        }

        /// <summary>
        /// Each read of this property builds a new Command; IsRefreshing is set before FetchAllData
        /// and cleared after it, and FetchAllData reads it to decide whether to raise IsBusy.
        /// </summary>
        public ICommand RefreshCommand => new Command(async () =>
        {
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

        /// <summary>
        /// The navigation instance is captured by the pay command and used for every push.
        /// </summary>
        public PaymentViewModel(INavigation navigation)
        {
            ButtonText = ResX.AppResources.PayNow;
            PaymentButtonCommand = new Command(() => navigation.PushAsync(new Views.MakePaymentPage()));
        }

        /// <summary>
        /// IsBusy is raised on the first appearance or for any fetch not started by a
        /// pull-to-refresh. Payments and then the outstanding amount are fetched, and a prepay
        /// customer has the balance section hidden.
        /// </summary>
        public async Task FetchAllData()
        {
            await Task.Run(() =>
            {
                if (FirstAppearanceFlag || !IsRefreshing)
                {
                    IsBusy = true;
                }
                GetPayments();
                GetOutstandingAmount();
                RefreshText = RefreshManager.GetLastRefreshStringFormatted(StateInformation.RefreshType.Payments);
                if (BusinessManager.GetPersonalDetails().Prepay)
                {
                    PaymentsBalanceVisisbility = false;
                }
                IsBusy = false;
            });
        }

        /// <summary>
        /// Reads the personal details and last-refresh string on the background thread, then sets
        /// the labels on the main thread. An empty formatted amount means nothing outstanding, a
        /// negative value means in credit, and anything else is an outstanding amount; a null
        /// refresh string gives an empty date label.
        /// </summary>
        private void GetOutstandingAmount()
        {
            PersonalDetails personalDetails = BusinessManager.GetPersonalDetails();
            string lastRefresh = RefreshManager.GetLastRefreshString(StateInformation.RefreshType.UserDetails);
            Device.BeginInvokeOnMainThread(() =>
            {
                OustandingAmountValueLabel = personalDetails.GetOutstandingAmount();

                if (string.IsNullOrEmpty(OustandingAmountValueLabel))
                {
                    OustandingAmountLabel = ResX.AppResources.NothingOutstanding;
                }
                else if (personalDetails.GetOutstandingValue() < decimal.Zero)
                {
                    OustandingAmountLabel = ResX.AppResources.InCredit;
                }
                else
                {
                    OustandingAmountLabel = ResX.AppResources.OutstandingAmount;
                }

                LastRefreshDateLabel = lastRefresh != null ? ResX.AppResources.LastRefresh + lastRefresh : "";
            });

            // Shown only when the payments switch is "On" and either the balance is above zero or
            // advance payments are "On". A zero balance with both switches "On" shows the button,
            // while a positive balance with payments "Off" hides it.
            PaymentButtonVisible = (personalDetails.CurrentBalance > decimal.Zero || CoreSettings.Current.FuncSwitchAdvancePaymentsOnOff.Equals("On")) && CoreSettings.Current.FuncSwitchPaymentsOnOff.Equals("On");

        }

        /// <summary>
        /// On ApiCallFailedException the error is reported to App Center with a type and reason,
        /// and the method returns, leaving the current list as it is. Otherwise the list is cleared
        /// and refilled on the main thread.
        /// </summary>
        private void GetPayments()
        {
            List<PaymentItem> rowList;
            try
            {
                rowList = BusinessManager.GetPayments();
            }
            catch (ApiCallFailedException e)
            {
                Crashes.TrackError(e, new Dictionary<string, string>
                        {
                            { "Type", "ApiCallFailedException" },
                            { "Reason", "Could not fetch payments data from API." },
                        });
                return;
            }
            
            Device.BeginInvokeOnMainThread(() =>
            {
                Payments.Clear();
                if (rowList != null && rowList.Count > 0)
                {
                    foreach (PaymentItem payment in rowList)
                    {
                        Payments.Add(payment);
                    }
                }
                else
                {
                    EmptyCellViewModel text = new EmptyCellViewModel()
                    {
                        Text = ResX.AppResources.NoPayments
                    };
                    Payments.Add(text);
                }
            });
        }
    }
}
