/*
 * Loads the account's balance into an editable payment amount, checks the entered amount, and pays
 * either by the stored card or through a hosted gateway page shown in a web view. FetchAllData is
 * expected to run first, since MakePayment relies on the personal details and amount owed that it
 * stores. Confirm's gateway branch fills hostedPaymentDetails, which HybridWebViewNavigatingAsync
 * later reads to spot the success URL and post the order. Both payment paths end in PaymentDone,
 * which reports the result and, on success, refreshes the home tabs.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Pelrevel.BusinessLayer.Model;
using Pelrevel.ResX;
using pelrevel.mobile;
using pelrevel.mobile.BusinessLayer;
using Xamarin.Forms;

namespace Pelrevel.ViewModels
{
    /// <summary>
    /// Pays the account's bill: an amount that starts at the amount owed, by the stored card or
    /// through the hosted card gateway. After a payment the home tabs read the payments and the
    /// amount owed again.
    /// </summary>
    public class MakePaymentViewModel : BaseMakePaymentViewModel, IHybridWebViewViewModel
    {
        /// <summary>
        /// The balance read by FetchAllData and compared in MakePayment: with 40.00 owed, an entry
        /// of 50 counts as an over-payment.
        /// </summary>
        private decimal amountOwed;
        private string paymentAmount;
        private bool showHostedPage;
        private string hostedPaymentUri;
        /// <summary>
        /// Set by Confirm's gateway branch and read by the web view handler for the success
        /// indicator and order id, so that branch must run before the hosted page navigates.
        /// </summary>
        private HostedPaymentWrapper hostedPaymentDetails;

        public MakePaymentViewModel(INavigation navigation)
        {
            navigationRef = navigation;
        }

        public string PaymentAmount
        {
            get { return paymentAmount; }
            set
            {
                paymentAmount = value;
                OnPropertyChanged(nameof(PaymentAmount));
            }
        }

        public bool ShowHostedPage
        {
            get { return showHostedPage; }
            set
            {
                showHostedPage = value;
                OnPropertyChanged(nameof(ShowHostedPage));
            }
        }

        public string HostedPaymentUri
        {
            get { return hostedPaymentUri; }
            set
            {
                hostedPaymentUri = value;
                OnPropertyChanged(nameof(HostedPaymentUri));
            }
        }

        /// <summary>
        /// Read afresh on each use; FetchAllData formats and MakePayment parses with the same
        /// culture, so "12,50" shown in a comma-decimal region reads back as 12.50.
        /// </summary>
        private static CultureInfo Culture => DependencyService.Get<IRegionCultureInfo>().GetCurrentCultureInfoBasedOnRegion();

        public async Task FetchAllData()
        {
            _personalDetails = await Task.Run(() => BusinessManager.GetPersonalDetails());
            amountOwed = _personalDetails.CurrentBalance;
            PaymentAmount = amountOwed.ToString("0.00", Culture);
            SetUpPaymentOptions();
        }

        /// <summary>
        /// Refuses an amount that is not a number above zero; one above the amount owed takes the
        /// over-payment wording.
        /// </summary>
        public override void MakePayment()
        {
            // NumberStyles.Number accepts group separators, a sign and surrounding spaces; "abc",
            // "0" and "-5" all end at the error toast with nothing charged.
            if (!decimal.TryParse(PaymentAmount, NumberStyles.Number, Culture, out decimal amount) || amount <= 0)
            {
                DependencyService.Get<IDisplayMessage>().ShowToastMessage(AppResources.EnterValidPaymentAmount, pelrevel.mobile.Message.MessageType.Error);
                return;
            }
            Charge = amount;
            FormattedCharge = Helper.FormatAmount(amount, _personalDetails.CurrencySymbol, _personalDetails.CurrencySymbolBefore);
            overPayment = amount > amountOwed;
            base.MakePayment();
        }

        public async override void Confirm()
        {
            IsBusy = true;
            MakePaymentButtonEnabled = false;
            // -1 stays when nothing is posted: offline, or a failed call.
            int statusCode = -1;
            try
            {
                // Any other option leaves the code at -1, which PaymentDone reports as a failure.
                if (SelectedPaymentOption == "cardPayment")
                {
                    statusCode = await Task.Run(() => BusinessManager.PostPayment(Charge));
                }
                else if (SelectedPaymentOption == "gatewayPayment")
                {
                    // The card lookup decides whether the gateway can be reached; when offline the
                    // method falls through with -1 to the failure toast.
                    paymentCardViewModel.FetchPaymentCard();
                    paymentCardViewModel.PaymentCardDisplay(AppResources.OfflinePaymentPage);
                    IsOffline = paymentCardViewModel.ShowNoConnectionText;
                    if (!IsOffline)
                    {
                        // As for top-ups: the payment is posted once the hosted page reaches its
                        // success indicator.
                        hostedPaymentDetails = await Task.Run(() => BusinessManager.GetHostedPaymentDetails(Charge, AppResources.MakePayment));
                        // A CyberSource gateway takes a URL plus signed form data to post; any
                        // other gateway type puts the page's HTML in HostedPaymentUri.
                        if (BusinessManager.GetConfig(true).GatewayPaymentType.Equals("cybersource"))
                        {
                            HostedPaymentUri = hostedPaymentDetails.CyberSourceUrl;
                            DataToPost = GetSignedData(hostedPaymentDetails.SignedData);
                        }
                        else
                        {
                            HostedPaymentUri = hostedPaymentDetails.HostedPageHTML;
                        }
                        // The hosted page is left with back hidden and the button enabled again;
                        // the payment itself waits for HybridWebViewNavigatingAsync.
                        IsBackVisible = false;
                        ShowHostedPage = true;
                        IsBusy = false;
                        MakePaymentButtonEnabled = true;
                        return;
                    }
                }
            }
            catch (ApiCallFailedException)
            {
            }

            IsBusy = false;
            MakePaymentButtonEnabled = true;
            IsPopupVisible = false;
            PaymentDone(statusCode, "");
        }

        /// <summary>
        /// On success the current tab reloads at once and the others when they next appear; the
        /// payment posts have dropped the refresh stamps of payments and personal details.
        /// </summary>
        private void PaymentDone(int statusCode, string orderId)
        {
            // The status arrives after awaited calls, so the toasts and navigation are sent to the
            // UI thread.
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Only 0 counts as success; -1 from a failed or skipped call, like any server
                // error code, shows the failure toast with orderId appended.
                if (statusCode != 0)
                {
                    DependencyService.Get<IDisplayMessage>().ShowToastMessage(AppResources.PaymentFailed + orderId, pelrevel.mobile.Message.MessageType.Error);
                    return;
                }
                DependencyService.Get<IDisplayMessage>().ShowToastMessage(AppResources.PaymentSuccessful, pelrevel.mobile.Message.MessageType.Success);
                await App.CurrentApp.PelrevelTabbedPageInstance.AllowRefreshTabs(null);
                // After a hosted payment the page stays on the web view; only the card path pops
                // back to the previous page.
                if (!ShowHostedPage)
                {
                    await navigationRef.PopAsync();
                }
            });
        }

        public async void HybridWebViewNavigatingAsync(string url)
        {
            // Runs for each URL the web view navigates to; only one that contains the gateway's
            // success indicator posts the order.
            if (hostedPaymentDetails.SuccessIndicator != null && url.Contains(hostedPaymentDetails.SuccessIndicator))
            {
                IsBusy = true;
                if (BusinessManager.GetConfig(true).GatewayPaymentType.Equals("cybersource"))
                {
                    // Gives the gateway time to report the payment before it is posted.
                    await Task.Delay(5 * 1000);
                }
                int statusCode = -1;
                try
                {
                    statusCode = await Task.Run(() => BusinessManager.PostHostedPayment(hostedPaymentDetails.OrderId, Charge));
                }
                catch (ApiCallFailedException)
                {
                }
                IsBusy = false;
                // The order id goes on its own line after the failure text, so the user can quote
                // it.
                PaymentDone(statusCode, Environment.NewLine + hostedPaymentDetails.OrderId);
                IsBackVisible = true;
            }
        }

        /// <summary>
        /// Leaving the hosted page goes straight home without posting anything.
        /// </summary>
        public void HybridWebViewCancelButtonClick()
        {
            App.GoToHomePage();
        }
    }
}
