/*
 * Shared base for payment screens. It builds the list of payment options from the app config and
 * marks the tapped one as selected while clearing the rest. A Make Payment tap then becomes either
 * a confirmation popup or a direct call to Confirm. Option view models call back into
 * PaymentOptionChanged, which stores the chosen option's Text in SelectedPaymentOption, and
 * MakePayment branches on that string. Derived classes supply navigationRef, _personalDetails,
 * Credit and Charge, and override Confirm. GetSignedData rebuilds a CyberSource form post and
 * signs its listed fields with HMAC-SHA256.
 */
using System;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using pelrevel.mobile;
using pelrevel.mobile.BusinessLayer;
using pelrevel.mobile.Message;
using System.Collections.Specialized;
using Pelrevel.ResX;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using System.Linq;
using System.Web;

namespace Pelrevel.ViewModels
{
    public class BaseMakePaymentViewModel : BaseViewModel
    {


        protected string _confirmationMessage;
        public string PaymentConfirmationMessage
        {
            get { return _confirmationMessage; }
            set { _confirmationMessage = value; OnPropertyChanged("PaymentConfirmationMessage"); }
        }
        private string _payByPaymentGateway;
        public string PayByPaymentGateaway
        {
            get { return _payByPaymentGateway; }
            set { _payByPaymentGateway = value; OnPropertyChanged("PayByPaymentGateaway"); }
        }
        private string dataToPost;
        public string DataToPost
        {
            get { return dataToPost; }
            set { dataToPost = value; OnPropertyChanged("DataToPost"); }
        }
        private bool storedCardYN;
        public bool StoredCardYN
        {
            get { return storedCardYN; }
            set { storedCardYN = value; OnPropertyChanged("StoredCardYN"); }
        }

        /// <summary>
        /// Selects the over-payment wording in MakePayment. Every MakePayment call clears it, so it
        /// must be set again before each tap that needs that wording.
        /// </summary>
        protected bool overPayment { get; set; }
        #region View Visibilities
        private bool _isBackVisible = false;
        public bool IsBackVisible
        {
            get { return _isBackVisible; }
            set
            {
                _isBackVisible = value;
                OnPropertyChanged("IsBackVisible");
            }
        }

        private bool _isOffline = false;
        public bool IsOffline
        {
            get { return _isOffline; }
            set
            {
                _isOffline = value;
                OnPropertyChanged("IsOffline");
            }
        }
        private bool isSupportGifting = false;
        public bool IsSupportGifting
        {
            get { return isSupportGifting; }
            set
            {
                isSupportGifting = value;
                OnPropertyChanged(nameof(IsSupportGifting));
            }
        }

        /// <summary>
        /// Holds the Text of the selected option. MakePayment compares it against the exact strings
        /// "cardPayment", "creditPayment" and "gatewayPayment"; any other value, such as
        /// "byInvoice", gets no popup.
        /// </summary>
        public string SelectedPaymentOption;
        protected bool isPopupVisible = false;
        public bool IsPopupVisible
        {
            get { return isPopupVisible; }
            set
            {
                isPopupVisible = value;
                OnPropertyChanged("IsPopupVisible");
            }
        }
        protected bool makePaymentButtonEnabled = true;
        public bool MakePaymentButtonEnabled
        {
            get { return makePaymentButtonEnabled; }
            set
            {
                makePaymentButtonEnabled = value;
                OnPropertyChanged("MakePaymentButtonEnabled");
            }
        }

        private bool isUserLoyaltySeleted = false;
        public bool IsLoyaltySelected
        {
            get { return isUserLoyaltySeleted; }
            set
            {
                isUserLoyaltySeleted = value;
                OnPropertyChanged("IsLoyaltySelected");
            }
        }

        #endregion

        protected GatewayPaymentViewModel gateWayPaymentCardViewModel;
        public GatewayPaymentViewModel GateWayPaymentCardViewModel
        {
            get { return gateWayPaymentCardViewModel; }
            set { gateWayPaymentCardViewModel = value; OnPropertyChanged("GateWayPaymentCardViewModel"); }
        }

        protected AddToInvoiceViewModel addToInvoiceViewModel;
        public AddToInvoiceViewModel AddToInvoiceViewModel
        {
            get { return addToInvoiceViewModel; }
            set { addToInvoiceViewModel = value; OnPropertyChanged("AddToInvoiceViewModel"); }
        }

        /// <summary>
        /// Every entry must be a RadioCheckOptionViewModel, because PaymentOptionChanged casts each
        /// item in its loop.
        /// </summary>
        protected ObservableCollection<object> _paymentOptions = new ObservableCollection<object>();

        public ObservableCollection<object> PaymentOptions
        {
            get { return _paymentOptions; }
            set { _paymentOptions = value; OnPropertyChanged("PaymentOptions"); }
        }


        protected PaymentCardViewModel paymentCardViewModel;
        public PaymentCardViewModel PaymentCardViewModel
        {
            get { return paymentCardViewModel; }
            set { paymentCardViewModel = value; OnPropertyChanged("PaymentCardViewModel"); }
        }
        protected string formattedCharge;
        public string FormattedCharge
        {
            get { return formattedCharge; }
            set { formattedCharge = value; OnPropertyChanged("FormattedCharge"); }
        }

        private decimal _credit;
        public decimal Credit
        {
            get { return _credit; }
            set
            {
                _credit = value;
                OnPropertyChanged("Credit");
            }
        }
        protected decimal _charge;
        public decimal Charge
        {
            get { return _charge; }
            set
            {
                _charge = value;
                OnPropertyChanged("Charge");
            }
        }
        protected string _CustomPopUpTitle = AppResources.PayableNow;
        public string CustomPopUpTitle
        {
            get { return _CustomPopUpTitle; }
            set
            {
                _CustomPopUpTitle = value;
                OnPropertyChanged("CustomPopUpTitle");
            }
        }

        #region Common Data Members
        protected pelrevel.mobile.BusinessLayer.Model.Config config;
        protected PersonalDetails _personalDetails;
        #endregion

        public ICommand MakePaymentCommand { get; set; }
        public ICommand RejectCommand { get; set; }
        public ICommand ConfirmCommand { get; set; }
        public ICommand BackCommand { get; set; }

        protected Xamarin.Forms.INavigation navigationRef;
        bool makePaymentButtonVisible = false;
        public bool MakePaymentButtonVisible
        {
            get { return makePaymentButtonVisible; }
            set { makePaymentButtonVisible = value; OnPropertyChanged("MakePaymentButtonVisible"); }
        }

        public BaseMakePaymentViewModel()
        {
            RejectCommand = new Command(() => RejectChanges());
            MakePaymentCommand = new Command(() => MakePayment());
            ConfirmCommand = new Command(() => Confirm());
            BackCommand = new Command(() => Back());
            // If reading the config throws, the constructor returns here. The card option below is
            // then never created, so both config and paymentCardViewModel stay null.
            try
            {
                this.config = BusinessManager.GetConfig();
            }
            catch
            {
                return;
            }
            // The card option is created with Text "cardPayment" but is added to PaymentOptions
            // only by SetUpPaymentOptions.
            paymentCardViewModel = new PaymentCardViewModel((z => this.PaymentOptionChanged(z))) { Text = "cardPayment", IsOptionSelected = false };
        }

        /// <summary>
        /// Does nothing in this class. MakePayment calls it on a background task when no popup is
        /// needed, and ConfirmCommand calls it from the popup.
        /// </summary>
        public virtual void Confirm()
        {

        }

        public virtual void MakePayment()
        {
            IsBusy = true;

            // The button stays disabled until RejectChanges or a new PaymentOptionChanged call
            // enables it again, which blocks repeated taps while the popup is open.
            MakePaymentButtonEnabled = false;
            if (!IsLoyaltySelected)
            {
                if (SelectedPaymentOption == "cardPayment")
                {
                    // Both card messages insert the card number from the card option.
                    PaymentConfirmationMessage = overPayment ?
                                                string.Format(AppResources.OverPaymentCardConfirmationMessage, paymentCardViewModel.CardNumber) :
                                                string.Format(AppResources.CardConfirmationMessage, paymentCardViewModel.CardNumber);
                }
                else if (SelectedPaymentOption == "creditPayment")
                {
                    // Shows the credit left after paying. For example, Credit 50 and Charge 20
                    // give 30, formatted with the user's currency symbol. This requires
                    // _personalDetails to be set.
                    PaymentConfirmationMessage = string.Format(AppResources.CreditConfirmationMessage, Helper.FormatAmount(Credit - Charge, this._personalDetails.CurrencySymbol, this._personalDetails.CurrencySymbolBefore));
                }
                else if (SelectedPaymentOption == "gatewayPayment")
                {
                    // A gateway payment needs confirmation only when it is an over-payment;
                    // otherwise the empty message skips the popup.
                    PaymentConfirmationMessage = overPayment ? AppResources.OverPaymentGatewayConfirmationMessage : "";
                }
                else
                {
                    PaymentConfirmationMessage = "";
                }
            }
            else
            {
                // A selected loyalty payment overrides whatever option is selected.
                PaymentConfirmationMessage = AppResources.LoyaltyPaymentConfirmation;
            }

            // An empty message means there is nothing to confirm.
            IsPopupVisible = PaymentConfirmationMessage != "";

            // Confirm runs on a thread-pool task that is not awaited, so MakePayment returns and
            // IsBusy turns false before Confirm finishes.
            if (!isPopupVisible)
                Task.Run(() => Confirm());

            overPayment = false;

            IsBusy = false;
        }

        /// <summary>
        /// Appends to PaymentOptions without clearing it, in this order: invoice, card, gateway,
        /// then the fallback card. Repeated calls append again.
        /// </summary>
        public virtual void SetUpPaymentOptions(bool fetchCard = true, bool preSelectedOption = true, bool byInvoice = false, bool fromChangeOption = false)
        {

            if (fetchCard)
            {
                // The card is fetched first so that ShowPaymentCard, ShowNoConnectionText and
                // ShowNoPaymentMethodText are current for the conditions below.
                paymentCardViewModel.FetchPaymentCard();
                paymentCardViewModel.PaymentCardDisplay(string.Empty);
                this.IsOffline = paymentCardViewModel.ShowNoConnectionText;
            }
            if (byInvoice)
            {
                PaymentOptions.Add(new AddToInvoiceViewModel((z => this.PaymentOptionChanged(z)))
                {
                    Text = "byInvoice",
                    IsOptionSelected = false,
                    DisplayText = AppResources.PostPaid
                });
            }


            // The card option is added when card payment is enabled and either ShowPaymentCard is
            // true or there is no gateway option. For example, CrmCardPayment true, GatewayPayment
            // true and ShowPaymentCard false leave only the gateway option.
            if ((config.CrmCardPayment && paymentCardViewModel.ShowPaymentCard) || (config.CrmCardPayment && !config.GatewayPayment))
            {
                PaymentOptions.Add(this.paymentCardViewModel);
            }


            if (config.GatewayPayment)
            {
                PaymentOptions.Add(
                        new GatewayPaymentViewModel((z => this.PaymentOptionChanged(z)), config.CrmCardPayment && paymentCardViewModel.ShowNoPaymentMethodText)
                        {
                            Text = "gatewayPayment",
                            IsOptionSelected = false,
                            DisplayText = config.CrmCardPayment ? AppResources.ByGatewayWithStoredCard : AppResources.ByGatewayWithoutStoredCard
                        });
            }

            // With neither card nor gateway payment configured, the card option is still offered
            // when the list is built from a change-option flow.
            if (!config.GatewayPayment && !config.CrmCardPayment && fromChangeOption)
            {
                PaymentOptions.Add(paymentCardViewModel);
            }

            if (preSelectedOption)
            {
                SetUpPreSelectedPaymentOption();
            }
        }

        /// <summary>
        /// Selects the first option. A credit option that is visible but disabled is moved out of
        /// first place when other options exist. Example: [Credit, A, B] becomes [A, B, Credit]
        /// after the first move and [B, A, Credit] after the second, so B is selected. With two
        /// options, [Credit, A] becomes [A, Credit] and A is selected.
        /// </summary>
        public void SetUpPreSelectedPaymentOption()
        {
            if (PaymentOptions.Count > 0)
            {
                if (PaymentOptions[0] is CreditPaymentViewModel)
                {
                    if ((PaymentOptions[0] as CreditPaymentViewModel).IsPayByCreditVisible == true && (PaymentOptions[0] as CreditPaymentViewModel).IsPayByCreditEnabled == false && PaymentOptions.Count > 1)
                    {
                        PaymentOptions.Move(0, PaymentOptions.Count - 1);
                        if (PaymentOptions.Count == 3)
                        {
                            PaymentOptions.Move(0, 1);
                        }
                    }
                    PaymentOptionChanged(PaymentOptions[0] as RadioCheckOptionViewModel);
                }
                else
                    PaymentOptionChanged(PaymentOptions[0] as RadioCheckOptionViewModel);

            }
            else
            {
                // The toast is posted to the UI thread because this method can run off it.
                Device.BeginInvokeOnMainThread(() =>
                {
                    DependencyService.Get<IDisplayMessage>().ShowToastMessage(AppResources.NoPaymentMethods, MessageType.Error);
                });
            }
        }

        public virtual void Back()
        {
            // navigationRef is never set here, so a derived class must assign it before Back runs.
            navigationRef.PopAsync();
        }

        /// <summary>
        /// Closes the confirmation popup and enables the button again without paying.
        /// </summary>
        public virtual void RejectChanges()
        {
            IsBusy = true;
            MakePaymentButtonEnabled = true;
            IsPopupVisible = IsBusy = false;
        }

        /// <summary>
        /// Marks selectedItem as selected and clears the selection and checkbox on every other
        /// option. An item that is not in the list is only recorded in SelectedPaymentOption.
        /// </summary>
        public virtual void PaymentOptionChanged(RadioCheckOptionViewModel selectedItem)
        {

            SelectedPaymentOption = selectedItem.Text;

            foreach (RadioCheckOptionViewModel item in PaymentOptions)
            {
                if (item != selectedItem)
                {
                    item.IsOptionSelected = false;
                    item.IsCheckBoxVisible = false;
                }
                else
                {
                    item.IsOptionSelected = true;
                    if (item is GatewayPaymentViewModel)
                    {
                        // Sets the backing field directly, so no PropertyChanged event is raised
                        // for GateWayPaymentCardViewModel.
                        gateWayPaymentCardViewModel = (item as GatewayPaymentViewModel);

                        // Reads the config again through BusinessManager instead of using the
                        // cached config field. The string comparison is case-sensitive, and a null
                        // GatewayPaymentType throws here.
                        if (BusinessManager.GetConfig().GatewayPaymentType.Equals("cybersource"))
                        {
                            gateWayPaymentCardViewModel.IsCheckBoxVisible = true;
                            gateWayPaymentCardViewModel.IsCheckBoxOptionSelected = item.IsCheckBoxOptionSelected;
                            // StoredCardYN mirrors the gateway option's checkbox only for
                            // "cybersource". Other gateway types leave it unchanged.
                            if (item.IsCheckBoxOptionSelected)
                                StoredCardYN = true;
                            else
                                StoredCardYN = false;
                        }

                    }

                }
            }
            // The button shows only when online and either a payment method exists or a non-card
            // option is selected. For example, with no stored method, "cardPayment" hides it and
            // "gatewayPayment" shows it.
            MakePaymentButtonVisible = (paymentCardViewModel.ShowNoConnectionText == false) && ((paymentCardViewModel.ShowNoPaymentMethodText == false) || (SelectedPaymentOption != "cardPayment"));
            MakePaymentButtonEnabled = true;

        }


        /// <summary>
        /// Parses a query string and copies the required fields. Each key read below must be
        /// present, or the dictionary indexer throws KeyNotFoundException. The fields are then
        /// re-signed and returned URL-form-encoded.
        /// </summary>
        public string GetSignedData(string signedCybersourceData)
        {

            NameValueCollection data = HttpUtility.ParseQueryString(signedCybersourceData);
            var dataParams = new Dictionary<string, string>();

            foreach (string key in data.AllKeys)
            {
                string value = data[key];
                dataParams[key] = value;
            }

            var parameters = new Dictionary<string, string>();

            DateTime now = DateTime.UtcNow;

            parameters["reference_number"] = dataParams["reference_number"];
            parameters["transaction_type"] = dataParams["transaction_type"];
            parameters["currency"] = dataParams["currency"];
            parameters["amount"] = dataParams["amount"];
            // If tax_amount is absent, it is also removed from the signed field list so that
            // BuildDataToSign does not look it up. Example: "a,tax_amount,b" becomes "a,b", and
            // "a,tax_amount" becomes "a," and then "a" after TrimEnd.
            if (dataParams.ContainsKey("tax_amount"))
            {
                parameters["tax_amount"] = dataParams["tax_amount"];

            }
            else
                dataParams["signed_field_names"] = dataParams["signed_field_names"].Replace("tax_amount,", "").Replace("tax_amount", "").TrimEnd(',');

            parameters["locale"] = dataParams["locale"];
            parameters["access_key"] = dataParams["access_key"];

            parameters["profile_id"] = dataParams["profile_id"];
            parameters["merchant_id"] = dataParams["merchant_id"];

            // A new UUID and the current UTC time are stamped on every call, so two calls with the
            // same input give different signatures.
            parameters["transaction_uuid"] = Guid.NewGuid().ToString();
            parameters["signed_date_time"] = now.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'");

            parameters["payment_method"] = dataParams["payment_method"];
            parameters["bill_to_forename"] = dataParams["bill_to_forename"];
            parameters["bill_to_surname"] = dataParams["bill_to_surname"];

            parameters["bill_to_email"] = dataParams["bill_to_email"];
            parameters["bill_to_address_city"] = dataParams["bill_to_address_city"];
            parameters["bill_to_address_line1"] = dataParams["bill_to_address_line1"];
            parameters["bill_to_address_postal_code"] = dataParams["bill_to_address_postal_code"];
            parameters["bill_to_address_state"] = dataParams["bill_to_address_state"];
            parameters["bill_to_address_country"] = dataParams["bill_to_address_country"];

            parameters["signed_field_names"] = dataParams["signed_field_names"];
            // The HMAC key is the incoming "signature" value. Signing reads signed_field_names, so
            // that field must already be set above.
            parameters["signature"] = Sign(parameters, dataParams["signature"]);

            var formContent = new FormUrlEncodedContent(parameters);
            // Blocks on .Result to return the encoded form string synchronously.
            var result = formContent.ReadAsStringAsync().Result;

            return result;
        }

        /// <summary>
        /// Computes HMAC-SHA256 of the signed string with the UTF-8 bytes of secretKey and returns
        /// it Base64-encoded.
        /// </summary>
        private static string Sign(Dictionary<string, string> parameters, string secretKey)
        {
            var dataToSign = BuildDataToSign(parameters);
            var encoding = new System.Text.UTF8Encoding();

            byte[] secretKeyByte = encoding.GetBytes(secretKey);
            byte[] dataToSignByte = encoding.GetBytes(dataToSign);

            using (var hmacsha256 = new HMACSHA256(secretKeyByte))
            {
                byte[] hashmessage = hmacsha256.ComputeHash(dataToSignByte);

                return Convert.ToBase64String(hashmessage).Replace("\n", "");
            }
        }
        /// <summary>
        /// Joins name=value pairs in the order given by signed_field_names. Example:
        /// "amount,currency" with 10.00 and USD gives "amount=10.00,currency=USD". Any listed name
        /// that is missing from parameters throws.
        /// </summary>
        private static string BuildDataToSign(Dictionary<string, string> parameters)
        {
            var signedFieldNames = parameters["signed_field_names"].Split(',');
            var dataToSign = new List<string>();

            foreach (var signedFieldName in signedFieldNames)
            {
                var value = parameters[signedFieldName];
                dataToSign.Add(signedFieldName + "=" + value);
            }

            return String.Join(",", dataToSign);
        }
    }
}
