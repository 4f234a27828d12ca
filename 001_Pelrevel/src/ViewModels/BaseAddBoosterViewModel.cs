/*
 * View-model for a page that sells boosters or top-ups (BoostUp items), either for the user's own
 * service or, when IsSupportGifting is true, for a giftee's service. Tapping an enabled booster
 * runs ToggleSections to swap the booster list for the payment section. SelectedAddBoosterMethod
 * then copies that booster into bindable properties and builds the payment options, based on
 * whether the account and the target are prepaid. Confirm sends the purchase to a BusinessManager
 * post call chosen by the loyalty flag and the selected payment option. For gateway payments it
 * instead loads hosted-page details, and HybridWebViewNavigatingAsync later calls PostHostedTopUp
 * once the web view reaches the success URL. _selectedBoostUp, _service or _gifteeService,
 * isAccountPrepaid and hostedPaymentDetails are shared state that must be filled before Confirm
 * and the web-view callbacks dereference them.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;
using System.Xml.Serialization;
using Pelrevel.BusinessLayer;
using Pelrevel.BusinessLayer.Model;
using Pelrevel.Helpers;
using Pelrevel.ResX;
using pelrevel.mobile;
using pelrevel.mobile.BusinessLayer;
using pelrevel.mobile.BusinessLayer.Model;
using SqliteAsync.Services;
using Xamarin.Forms;

namespace Pelrevel.ViewModels
{
    public class BaseAddBoosterViewModel : BaseMakePaymentViewModel, IHybridWebViewViewModel
    {
        #region private variables
        /// <summary>
        /// Target service when gifting is not supported; its Prepaid and AccessNo are read by
        /// Confirm, SuccessfulTopUpAdded and the non-gifting branch of SelectedAddBoosterMethod, so
        /// it must be non-null on that path.
        /// </summary>
        protected ServiceItem _service;
        protected ServiceItem _donorService;
        /// <summary>
        /// Target service when gifting is supported; its Prepaid picks the payment setup and the
        /// success text, and its AccessNo is sent with every gifting post.
        /// </summary>
        protected ServiceItem _gifteeService;
        /// <summary>
        /// Booster actually being bought: ToggleSections sets it to null and
        /// SelectedAddBoosterMethod sets it again. Confirm and PostHostedTopUp take the tariff
        /// code, Sx and version from it, and PaymentOptionChanged keeps the Make Payment button
        /// hidden while it is null.
        /// </summary>
        protected BoostUp _selectedBoostUp;
        /// <summary>
        /// Whether the user's own account is prepaid; the non-gifting path reloads it from
        /// App.IsAccountPrepaid on every selection, while the gifting path uses whatever value it
        /// already holds and passes it to the gifting posts.
        /// </summary>
        protected bool isAccountPrepaid;
        /// <summary>
        /// Text form ("true" or "false") of the selected booster's PrepaidYn, worked out in Confirm
        /// just before posting.
        /// </summary>
        protected string productPrepaidYN;
        /// <summary>
        /// Result of GetHostedTopUpDetails, stored by the gateway branch of Confirm;
        /// HybridWebViewNavigatingAsync reads its SuccessIndicator and PostHostedTopUp reads its
        /// OrderId, so neither callback may run before Confirm has filled it.
        /// </summary>
        protected HostedPaymentWrapper hostedPaymentDetails;
        private ObservableCollection<BoostUp> availableBoosts = new ObservableCollection<BoostUp>();
        /// <summary>
        /// Last enabled booster the user tapped. Unlike _selectedBoostUp, ToggleSections does not
        /// clear it, so SetLoyaltySelection(false) can re-apply it after the loyalty switch is
        /// turned off.
        /// </summary>
        private BoostUp boostUp;
        private double addBoosterListHeight;
        private bool _isBoosterListVisible;
        private decimal? accountsLoyaltyPoints;
        private string loyaltyPointsFormated;
        private string formatedLoyaltyPointCharge;
        private int? loyaltyPointCharge;
        private bool isLoyaltyPointNotAvailable;
        /// <summary>
        /// Starts true so the loyalty switch is usable before any booster is chosen;
        /// SelectedAddBoosterMethod turns it off once loyalty is the selected payment.
        /// </summary>
        private bool loyaltyEnable = true;
        private bool _IsRotateImageClicked;
        private bool isItemSelectedForLoyalty;
        private string giftMessage = string.Empty;
        private bool isGiftMessageVisible;
        private bool _isBottomSectionVisible;
        private bool _addToBillVisible;
        private bool paymentOptionsVisible = true;
        private bool _isBalanceHeader;
        private bool _isServiceHeader;
        private string _text1;
        private string _text2;
        private string _BoosterServiceType;
        private string _BoosterHeading;
        private string _ViewTitle;
        private string _productName;
        private string _productDescription;
        private double _percentage;
        private string _balanceImage;
        private string _addToBillText;
        private string _formattedCredit;
        private bool showHostedPage;
        private string hostedPaymentUri;
        private bool _creditApplies;
        private bool isLoyaltyVisible;
        /// <summary>
        /// Starts true while IsBoosterListVisible starts false; ToggleSections flips both together,
        /// so they stay opposite to each other.
        /// </summary>
        private bool isValidateAccessNoVisible = true;

        #endregion

        public BaseAddBoosterViewModel()
        {
        }

        #region Public Properties

        /// <summary>
        /// Gets or sets the available boosts.
        /// </summary>
        /// <value>The available boosts.</value>
        public ObservableCollection<BoostUp> AvailableBoosts
        {
            get { return availableBoosts; }
            set
            {
                availableBoosts = value;
                OnPropertyChanged(nameof(AvailableBoosts));
            }
        }

        /// <summary>
        /// Gets or sets the height for the add booster.
        /// </summary>
        /// <value>The height for the list header.</value>
        public double AddBoosterListHeight
        {
            get => addBoosterListHeight;
            set
            {
                addBoosterListHeight = value;
                OnPropertyChanged(nameof(AddBoosterListHeight));
            }
        }

        public bool IsBoosterListVisible
        {
            get { return _isBoosterListVisible; }
            set
            {
                _isBoosterListVisible = value;
                OnPropertyChanged(nameof(IsBoosterListVisible));
            }
        }

        public decimal? AccountsLoyaltyPoints
        {
            get => accountsLoyaltyPoints;
            set
            {
                accountsLoyaltyPoints = value;
                OnPropertyChanged(nameof(AccountsLoyaltyPoints));
                // The formatted text is always rebuilt from the points, so callers set
                // AccountsLoyaltyPoints rather than LoyaltyPointsFormated; a null value fills the
                // placeholder with an empty string.
                LoyaltyPointsFormated = string.Format(AppResources.UserLoyaltyPoints, accountsLoyaltyPoints);
            }
        }

        public string LoyaltyPointsFormated
        {
            get => loyaltyPointsFormated;
            set
            {
                loyaltyPointsFormated = value;
                OnPropertyChanged(nameof(LoyaltyPointsFormated));
            }
        }
        public string FormatedLoyaltyPointCharge
        {
            get => formatedLoyaltyPointCharge;
            set
            {
                formatedLoyaltyPointCharge = value;
                OnPropertyChanged(nameof(FormatedLoyaltyPointCharge));
            }
        }

        public int? LoyaltyPointCharge
        {
            get => loyaltyPointCharge;
            set
            {
                loyaltyPointCharge = value;
                OnPropertyChanged(nameof(LoyaltyPointCharge));
            }
        }

        public bool IsLoyaltyPointNotAvailable
        {
            get => isLoyaltyPointNotAvailable;
            set
            {
                isLoyaltyPointNotAvailable = value;
                OnPropertyChanged(nameof(IsLoyaltyPointNotAvailable));
            }
        }

        public bool LoyaltyEnable
        {
            get => loyaltyEnable;
            set
            {
                loyaltyEnable = value;
                OnPropertyChanged(nameof(LoyaltyEnable));
            }
        }

        /// <summary>
        /// The command parameter must be a boxed bool (the switch's new state); any other value
        /// makes the cast throw. Each read of the property creates a new Command.
        /// </summary>
        public ICommand LoyaltyToggled => new Command((item) =>
        {
            SetLoyaltySelection((bool)item);
        });

        public bool IsRotateImageClicked
        {
            get { return _IsRotateImageClicked; }
            set
            {
                _IsRotateImageClicked = value;
                OnPropertyChanged(nameof(IsRotateImageClicked));
            }
        }

        public bool IsItemSelectedForLoyalty
        {
            get => isItemSelectedForLoyalty;
            set
            {
                isItemSelectedForLoyalty = value;
                OnPropertyChanged(nameof(IsItemSelectedForLoyalty));
            }
        }

        public string GiftMessage
        {
            get => giftMessage;
            set
            {
                giftMessage = value;
                OnPropertyChanged(nameof(GiftMessage));
            }
        }

        public bool IsGiftMessageVisible
        {
            get => isGiftMessageVisible;
            set
            {
                isGiftMessageVisible = value;
                OnPropertyChanged(nameof(IsGiftMessageVisible));
            }
        }

        public bool IsBottomSectionVisible
        {
            get { return _isBottomSectionVisible; }
            set
            {
                _isBottomSectionVisible = value;
                OnPropertyChanged(nameof(IsBottomSectionVisible));
            }
        }

        public bool AddToBillVisible
        {
            get { return _addToBillVisible; }
            set
            {
                _addToBillVisible = value;
                OnPropertyChanged(nameof(AddToBillVisible));
            }
        }

        public bool PaymentOptionsVisible
        {
            get { return paymentOptionsVisible; }
            set
            {
                paymentOptionsVisible = value;
                OnPropertyChanged(nameof(PaymentOptionsVisible));
            }
        }

        public bool IsBalanceHeader
        {
            get { return _isBalanceHeader; }
            set
            {
                _isBalanceHeader = value;
                OnPropertyChanged(nameof(IsBalanceHeader));
            }
        }

        public bool IsServiceHeader
        {
            get { return _isServiceHeader; }
            set
            {
                _isServiceHeader = value;
                OnPropertyChanged(nameof(IsServiceHeader));
            }
        }

        public string Text1
        {
            get { return _text1; }
            set
            {
                _text1 = value;
                OnPropertyChanged(nameof(Text1));
            }
        }

        public string Text2
        {
            get { return _text2; }
            set
            {
                _text2 = value;
                OnPropertyChanged(nameof(Text2));
            }
        }

        public string BoosterServiceType
        {
            get { return _BoosterServiceType; }
            set
            {
                _BoosterServiceType = value;
                OnPropertyChanged(nameof(BoosterServiceType));
            }
        }


        public string BoosterHeading
        {
            get { return _BoosterHeading; }
            set
            {
                _BoosterHeading = value;
                OnPropertyChanged(nameof(BoosterHeading));
            }
        }

        public string ViewTitle
        {
            get { return _ViewTitle; }
            set
            {
                _ViewTitle = value;
                OnPropertyChanged(nameof(ViewTitle));
            }
        }

        public string ProductName
        {
            get { return _productName; }
            set
            {
                _productName = value;
                OnPropertyChanged(nameof(ProductName));
            }
        }

        public string ProductDescription
        {
            get { return _productDescription; }
            set
            {
                _productDescription = value;
                OnPropertyChanged(nameof(ProductDescription));
            }
        }

        public double Percentage
        {
            get { return _percentage; }
            set
            {
                _percentage = value;
                OnPropertyChanged(nameof(Percentage));
            }
        }

        public string BalanceImage
        {
            get { return _balanceImage; }
            set
            {
                _balanceImage = value;
                OnPropertyChanged(nameof(BalanceImage));
            }
        }

        public string AddToBillText
        {
            get { return _addToBillText; }
            set
            {
                _addToBillText = value;
                OnPropertyChanged(nameof(AddToBillText));
            }
        }

        /// <summary>
        /// The parameter is ignored; a tap on the bottom section closes or opens it exactly as
        /// tapping a booster does, but without selecting anything.
        /// </summary>
        public ICommand BottomSectionClicked => new Command((item) =>
        {
            ToggleSections();
        });

        public string FormattedCredit
        {
            get { return _formattedCredit; }
            set
            {
                _formattedCredit = value;
                OnPropertyChanged(nameof(FormattedCredit));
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

        public bool CreditApplies
        {
            get { return _creditApplies; }
            set
            {
                _creditApplies = value;
                OnPropertyChanged(nameof(CreditApplies));
            }
        }
        public bool IsLoyaltyVisible
        {
            get { return isLoyaltyVisible; }
            set
            {
                isLoyaltyVisible = value;
                OnPropertyChanged(nameof(IsLoyaltyVisible));
            }
        }
        #endregion

        #region Commands

        /// <summary>
        /// Gets the command to open or close the individual boosters
        /// </summary>
        public ICommand BoosterClicked => new Command((item) =>
        {
            // The parameter is expected to be a BoostUp; taps on boosters whose IsEnable is false
            // do nothing.
            var booster = item as BoostUp;

            if (booster.IsEnable)
            {

                // Kept separately so that turning loyalty off later can rebuild the payment
                // options for this same booster.
                boostUp = booster;
                // Must come before SelectedAddBoosterMethod: ToggleSections sets _selectedBoostUp
                // to null, so swapping the two calls would leave nothing selected and Confirm
                // would fail on a null booster.
                ToggleSections();
                SelectedAddBoosterMethod(item as BoostUp);
            }
        });

        public bool IsValidateAccessNoVisible
        {
            get => isValidateAccessNoVisible;
            set
            {
                isValidateAccessNoVisible = value;
                OnPropertyChanged(nameof(IsValidateAccessNoVisible));
            }
        }
        #endregion

        #region Protected Methods

        protected void ToggleSections()
        {
            // Closing or opening the section drops any earlier choice, so PaymentOptionChanged
            // keeps the payment button hidden until a booster is selected again.
            _selectedBoostUp = null;
            // These five flags are toggled rather than set, so they only stay in step if every
            // change goes through this method; for example, list visible true gives bottom section
            // false, and the next call swaps both.
            IsBoosterListVisible = !IsBoosterListVisible;
            IsRotateImageClicked = !IsRotateImageClicked;
            IsBottomSectionVisible = !IsBottomSectionVisible;
            MakePaymentButtonVisible = !MakePaymentButtonVisible;
            IsValidateAccessNoVisible = !IsValidateAccessNoVisible;
            LoyaltyEnable = true;
            // Raises a change for IsLoyaltySelected without setting it, so bound views re-read the
            // current value after the sections swap.
            OnPropertyChanged(nameof(IsLoyaltySelected));

            if (!IsLoyaltySelected)
            {
                // Without loyalty, IsItemSelectedForLoyalty follows whether the section is open
                // (IsRotateImageClicked after the flip); with loyalty it keeps its earlier value.
                IsItemSelectedForLoyalty = IsRotateImageClicked;
            }

            if (IsSupportGifting)
            {
                IsGiftMessageVisible = true;
            }

            if (IsLoyaltySelected)
            {
                // A loyalty purchase shows the add-to-bill area with its text cleared; otherwise
                // the area is hidden until a booster selection shows it again.
                AddToBillVisible = true;
                AddToBillText = "";
            }
            else
            {
                AddToBillVisible = false;
            }
        }

        protected void SetLoyaltySelection(bool isSelected)
        {
            if (isSelected)
            {
                // Building a new collection instead of sorting in place makes the AvailableBoosts
                // setter raise its change event. OrderBy is stable, so for example loyalty charges
                // 300, 100, 300 become 100, 300, 300 with the two 300s in their old order.
                AvailableBoosts = new ObservableCollection<BoostUp>(AvailableBoosts.OrderBy(x => x.LoyaltyPointCharge));
            }
            else
            {
                // With loyalty off, the list is ordered by money charge, so charges 10, 5, 20 are
                // shown as 5, 10, 20.
                AvailableBoosts = new ObservableCollection<BoostUp>(AvailableBoosts.OrderBy(x => x.Charge));
            }

            foreach (var booster in AvailableBoosts)
            {
                // Each booster's flag is set before the re-apply below, because
                // SelectedAddBoosterMethod copies IsLoyaltySelected from the booster, not from
                // this view-model.
                booster.IsLoyaltySelected = isSelected;
            }
            IsLoyaltySelected = isSelected;
            AddToBillVisible = isSelected;

            // Only turning loyalty off re-runs the selection, so payment options and the button
            // state are rebuilt for money payment; turning it on keeps the current options.
            if (!IsLoyaltySelected && boostUp != null)
            {
                SelectedAddBoosterMethod(boostUp);
            }
        }

        public override void PaymentOptionChanged(RadioCheckOptionViewModel selectedItem)
        {
            base.PaymentOptionChanged(selectedItem);

            // The button shows only when all three hold: the card view is online, card payment is
            // not chosen while the card view reports no payment method, and a booster is selected.
            MakePaymentButtonVisible = !paymentCardViewModel.ShowNoConnectionText && !(paymentCardViewModel.ShowNoPaymentMethodText && SelectedPaymentOption == "cardPayment") && _selectedBoostUp != null;
        }

        public override void SetUpPaymentOptions(bool fetchCard = true, bool preSelectedOption = true,
                                          bool byInvoice = false, bool fromChangeOption = false)
        {
            // The list is emptied first, so the credit option, when present, is always the first
            // entry; the loops that check credit state depend on that order.
            PaymentOptions.Clear();
            
            // Credit is offered only when the config allows it and the current booster's balance
            // unit is not money (CreditApplies).
            if (config.CreditPayment && CreditApplies)
            {
                PaymentOptions.Add(new CreditPaymentViewModel(PaymentOptionChanged)
                {
                    Text = "creditPayment",
                    IsOptionSelected = false,
                    Credit = FormattedCredit,
                    DisplayText = string.Format(AppResources.CreditSecondSubstring, FormattedCredit)
                });
            }
            
            // The caller's preSelectedOption is replaced: an option is preselected only when
            // gifting is not supported, and fromChangeOption is not passed on.
            base.SetUpPaymentOptions(fetchCard, !IsSupportGifting, byInvoice);
        }

        public async Task FetchAllData()
        {
            // Personal details are loaded off the UI thread. The boosters are then reset to money
            // ordering with every loyalty flag cleared.
            var personalDetials = await Task.Run(() => BusinessManager.GetPersonalDetails());
            _personalDetails = personalDetials;

            paymentCardViewModel.FetchPaymentCard();

            SetLoyaltySelection(false);
        }

        /// <summary>
        /// Confirm this instance.
        /// </summary>
       
        public async override void Confirm()
        {
            // Sends the purchase for _selectedBoostUp. The branch is chosen in this order: loyalty
            // first, then invoice (non-gifting only), then card or credit, then gateway, and any
            // other case falls through to the last gifting post. Busy and button state are
            // restored on every failure path, but on success they stay set while
            // SuccessfulTopUpAdded refreshes data and navigates away.
            IsBusy = true;
            MakePaymentButtonEnabled = false;
            bool topup;
         

            // "topup" describes the purchase target: the giftee's service when gifting, otherwise
            // the user's own service. It only chooses the failure wording and whether invoice
            // posting is allowed.
            if (IsSupportGifting)
            {
                topup = _gifteeService.Prepaid;
            }
            else
            {
                topup = _service.Prepaid;
            }
            bool topupViaInvoice = !topup;

            // These are exact string matches on SelectedPaymentOption, so at most one of the four
            // flags is true; an unknown option leaves all four false.
            var byCredit = SelectedPaymentOption == "creditPayment";
            var byCard = SelectedPaymentOption == "cardPayment";
            bool byGateway = SelectedPaymentOption == "gatewayPayment";
            bool byInvoice = SelectedPaymentOption == "byInvoice";



            // PrepaidYn "Y" becomes "true" and any other value, including null, becomes "false".
            // This line needs _selectedBoostUp to be non-null.
            productPrepaidYN = _selectedBoostUp.PrepaidYn == "Y" ? "true" : "false";

            // -1 marks "no status received". It is still -1 after a gateway attempt that does not
            // return early (offline, or an empty hosted URI), and that then leads to the generic
            // unsuccessful toast below.
            int statusCode = -1;

            try
            {
                // A loyalty purchase ignores the selected payment option. The gifting call passes
                // true as its second-to-last flag, where the card and credit call passes false.
                // The non-gifting call passes true in its sixth argument, plus "false" and "N".
                if (IsLoyaltySelected)
                {
                    if (IsSupportGifting)
                    {
                        statusCode = await Task.Run(() => BusinessManager.PostBoostUpForGifting(_selectedBoostUp.TariffCode, _selectedBoostUp.TariffSx, _selectedBoostUp.TariffVersion, _gifteeService.AccessNo, BusinessManager.GetPersonalDetails()?.Id.ToString(), isAccountPrepaid, BusinessManager.GetPrimaryAccessNumber(), GiftMessage, byCredit, true, false));

                    }

                    else
                    {
                        statusCode = await Task.Run(() => BusinessManager.PostBoostUp(
                         _selectedBoostUp.TariffCode, _selectedBoostUp.TariffSx, _selectedBoostUp.TariffVersion, _service.AccessNo, false, true,
                         "false", "N"));
                    }

                }
                else if ((topupViaInvoice || config.postpaidtoprepaidViaInvoice) && !IsSupportGifting && byInvoice)
                {
                    statusCode = await Task.Run(() => BusinessManager.PostBoostUp(
                              _selectedBoostUp.TariffCode, _selectedBoostUp.TariffSx, _selectedBoostUp.TariffVersion, _service.AccessNo, false, false,
                              "true", productPrepaidYN));
                }
                else if (byCard || byCredit)
                {
                    // Card and credit share one call; byCredit is passed through so the same post
                    // covers both options.
                    if (IsSupportGifting)
                    {
                        statusCode = await Task.Run(() => BusinessManager.PostBoostUpForGifting(_selectedBoostUp.TariffCode, _selectedBoostUp.TariffSx, _selectedBoostUp.TariffVersion, _gifteeService.AccessNo, BusinessManager.GetPersonalDetails()?.Id.ToString(), isAccountPrepaid, BusinessManager.GetPrimaryAccessNumber(), GiftMessage, byCredit, false, false));
                    }
                    else
                    {
                        statusCode = await Task.Run(() => BusinessManager.PostBoostUp(
                       _selectedBoostUp.TariffCode, _selectedBoostUp.TariffSx, _selectedBoostUp.TariffVersion, _service.AccessNo, byCredit, false,
                       "false", productPrepaidYN));
                    }
                }
                else if (byGateway)
                {
                    // The back button is hidden while the hosted payment runs;
                    // HybridWebViewNavigatingAsync shows it again after posting, but the cancel
                    // path does not.
                    IsBackVisible = false;
                    paymentCardViewModel.FetchPaymentCard();
                    paymentCardViewModel.PaymentCardDisplay(AppResources.OfflineTopUpPaymentPage);
                    IsOffline = paymentCardViewModel.ShowNoConnectionText;

                    if (!IsOffline)
                    {
                        // The config is reloaded before the gateway type is checked. Cybersource
                        // gets its URL and signed form data from the details. Any other gateway
                        // uses HostedPageHTML as the URI and always passes false as the last
                        // argument.
                        if (BusinessManager.GetConfig(true).GatewayPaymentType.Equals("cybersource"))
                        {
                            hostedPaymentDetails = await Task.Run(() =>
                                BusinessManager.GetHostedTopUpDetails(_selectedBoostUp.TariffCode,
                                    _selectedBoostUp.TariffSx, _selectedBoostUp.TariffVersion,
                                    gateWayPaymentCardViewModel.IsCheckBoxOptionSelected));
                            HostedPaymentUri = hostedPaymentDetails.CyberSourceUrl;
                            DataToPost = GetSignedData(hostedPaymentDetails.SignedData);
                        }
                        else
                        {
                            hostedPaymentDetails = await Task.Run(() =>
                                BusinessManager.GetHostedTopUpDetails(_selectedBoostUp.TariffCode,
                                    _selectedBoostUp.TariffSx, _selectedBoostUp.TariffVersion, false));
                            HostedPaymentUri = hostedPaymentDetails.HostedPageHTML;
                        }

                        // A non-empty URI shows the web view and returns with the busy flag
                        // cleared. The purchase is then finished later by
                        // HybridWebViewNavigatingAsync and PostHostedTopUp, not by this method.
                        if (!string.IsNullOrEmpty(HostedPaymentUri))
                        {
                            AnalyticsHelper.TrackEvent("HostedPayment", "HostedPaymentUrl", HostedPaymentUri);
                            ShowHostedPage = true;
                            IsBusy = false;
                            MakePaymentButtonEnabled = true;
                            return;
                        }
                    }
                    else
                    {
                        // Offline, the button is disabled and hidden here, but the failure
                        // handling below sets it back to enabled because statusCode is still -1.
                        MakePaymentButtonEnabled = false;
                        MakePaymentButtonVisible = false;
                    }
                }
                else
                {
                    // Any other case, such as byInvoice while gifting, reaches the gifting post
                    // with its last flag set to true and reads _gifteeService.
                    statusCode = await Task.Run(() => BusinessManager.PostBoostUpForGifting(_selectedBoostUp.TariffCode, _selectedBoostUp.TariffSx, _selectedBoostUp.TariffVersion, _gifteeService.AccessNo, BusinessManager.GetPersonalDetails()?.Id.ToString(), isAccountPrepaid, BusinessManager.GetPrimaryAccessNumber(), GiftMessage, byCredit, false, true));
                }
            }
            catch (Exception ex)
            {
                // When the API call failed with an HTTP response, its status code is added to the
                // message, for example " (503)"; any other exception adds nothing.
                var exceptionInfo = "";
                if (ex is ApiCallFailedException ex2)
                {
                    var message = ex2.HttpMessage;

                    if (byGateway)
                    {
                        AnalyticsHelper.TrackEvent("HostedPayment", "GetHostedTopUpDetailsFailure", message?.ToString());
                    }

                    if (message != null)
                    {
                        var code = message.StatusCode;
                        exceptionInfo = $" ({(int)message.StatusCode})";
                    }
                }

                if (byCredit && statusCode == Constants.ResponseCodeInsufficientCredit)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        DependencyService.Get<IDisplayMessage>().ShowToastMessage(AppResources.InsufficientCredit + exceptionInfo, pelrevel.mobile.Message.MessageType.Error);
                    });
                }
                else
                {
                    // The title doubles as the MessagingCenter message name; for example, a failed
                    // postpaid purchase sends "Boost Unsuccessful" with the API failure text plus
                    // the code.
                    SendUnsuccessful(topup ? "TopUp Unsuccessful" : "Boost Unsuccessful",
                        AppResources.ApiFailure + exceptionInfo);
                }

                // Restoring these lets the user try again from the same page.
                IsBusy = false;
                MakePaymentButtonEnabled = true;
                IsPopupVisible = false;
                return;
            }

            // 0 means success. The follow-up is queued on the main thread, and IsBusy stays true
            // while it refreshes services and pops the navigation stack.
            if (statusCode == 0)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await SuccessfulTopUpAdded();
                });
            }
            else
            {
                IsBusy = false;
                MakePaymentButtonEnabled = true;
                IsPopupVisible = false;

                // A non-zero code is shown as a toast. The insufficient-credit code (only when
                // paying by credit) gets its own message; every other code, including -1, gets the
                // top-up or boost wording picked by topup.
                if (byCredit && statusCode == Constants.ResponseCodeInsufficientCredit)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        DependencyService.Get<IDisplayMessage>().ShowToastMessage(AppResources.InsufficientCredit, pelrevel.mobile.Message.MessageType.Error);
                    });
                    return;

                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        DependencyService.Get<IDisplayMessage>().ShowToastMessage(topup ? AppResources.TopUpUnsuccessful : AppResources.BoostUnsuccessful, pelrevel.mobile.Message.MessageType.Error);
                    });
                    return;
                }
            }
        }

        protected async Task SuccessfulTopUpAdded()
        {
            // While gifting, a prepaid giftee gets the top-up text and a postpaid one gets the
            // gifting text; otherwise the user's own service chooses between the top-up and boost
            // texts.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (IsSupportGifting)
                {
                    DependencyService.Get<IDisplayMessage>().ShowToastMessage(_gifteeService.Prepaid? AppResources.TopUpAdded:AppResources.GiftingSuccessMsg, pelrevel.mobile.Message.MessageType.Success);
                }
                else
                {
                    DependencyService.Get<IDisplayMessage>().ShowToastMessage(_service.Prepaid ? AppResources.TopUpAdded : AppResources.BoostAdded, pelrevel.mobile.Message.MessageType.Success);
                }
            });
            // Both the Service and ServiceSingle refresh records get their LastRefreshAttempt
            // reset before the services are reloaded.
            var lastRefresh1 = RefreshManager.GetLastRefreshDateTime(StateInformation.RefreshType.Service);
            lastRefresh1.LastRefreshAttempt = Helper.GetResetDateTime();
            RefreshManager.SetLastRefreshDateTime(lastRefresh1);

            var lastRefresh2 = RefreshManager.GetLastRefreshDateTime(StateInformation.RefreshType.ServiceSingle);
            lastRefresh2.LastRefreshAttempt = Helper.GetResetDateTime();
            RefreshManager.SetLastRefreshDateTime(lastRefresh2);

            // Services are reloaded off the UI thread. The tabbed page is told to refresh only if
            // an instance exists (null-conditional call).
            await Task.Run(() => BusinessManager.GetAllServices());
            App.CurrentApp.PelrevelTabbedPageInstance?.RefreshServicesandOverview();

            // After the reload, the stored refresh records for both types are deleted.
            DatabaseService.Instance.RemoveRefreshDetails(new LastRefresh() { Type = StateInformation.RefreshType.Service });
            DatabaseService.Instance.RemoveRefreshDetails(new LastRefresh() { Type = StateInformation.RefreshType.ServiceSingle });

            // Leaves the purchase page by returning to the root of the navigation stack.
            await navigationRef.PopToRootAsync();
        }

        #endregion

        #region private
        /// <summary>
        /// Copies the booster into the page's bindable properties and sets up the payment options.
        /// The gifting branch decides on isAccountPrepaid and the giftee's Prepaid; the other
        /// branch decides on App.IsAccountPrepaid and booster.PrepaidYn. Finally it sets the credit
        /// option's charge, visibility and enabled state, and the Make Payment button.
        /// </summary>
        private void SelectedAddBoosterMethod(BoostUp booster)
        {

            if (IsSupportGifting)
            {
                _selectedBoostUp = booster;
                FormattedCharge = booster.FormattedCharge;
                ProductName = booster.ProductName;
                AddToBillVisible = true;
                ProductDescription = booster.ProductDescription;
                Charge = booster.Charge;
                LoyaltyPointCharge = booster.LoyaltyPointCharge;
                FormatedLoyaltyPointCharge = booster.FormatedLoyaltyPointCharge;
                IsLoyaltyPointNotAvailable = booster.IsLoyaltyPointNotAvailable;
                IsLoyaltySelected = booster.IsLoyaltySelected;
                // Once a booster is selected with loyalty, the loyalty switch is disabled, so the
                // payment method cannot be changed back from here.
                LoyaltyEnable = !IsLoyaltySelected;
                // Credit payment is offered only for boosters whose balance unit is not money.
                CreditApplies = !booster.IsBalanceUnitTypeMoney;

                if (isAccountPrepaid && _gifteeService.Prepaid)
                {
                    SetupUpfrontPayments(booster);
                    if (IsOffline)
                    {
                        DependencyService.Get<IDisplayMessage>().ShowToastMessage(AppResources.OfflinePaymentPage, pelrevel.mobile.Message.MessageType.Error);
                    }

                    // if no internet connection, hide card payment option
                    MakePaymentButtonVisible = !paymentCardViewModel.ShowNoConnectionText && !(paymentCardViewModel.ShowNoPaymentMethodText && SelectedPaymentOption == "cardPayment");
                }
                else if (!isAccountPrepaid && _gifteeService.Prepaid)
                {
                    // The config is reloaded here before postpaidtoprepaidViaInvoice is read; the
                    // postpaid-to-postpaid branch below uses the config it already holds.
                    config = BusinessManager.GetConfig(true);

                    SetupUpfrontPayments(booster);

                    if (config.postpaidtoprepaidViaInvoice)
                    {
                        // Postpaid account gifting to a prepaid service: with invoice allowed, the
                        // postpaid text is shown and the button is forced visible and enabled,
                        // whatever the upfront setup set before.
                        AddToBillText = AppResources.PostPaid;
                        MakePaymentButtonVisible = true;
                        MakePaymentButtonEnabled = true;
                    }
                }
                else if (isAccountPrepaid && !_gifteeService.Prepaid)
                {
                    SetupUpfrontPayments(booster);
                }
                else if (!isAccountPrepaid && !_gifteeService.Prepaid)
                {
                    // Both accounts postpaid: byInvoice is always true, and cards are fetched only
                    // when the config allows upfront payment for postpaid gifts.
                    if (config.payGiftPostpaidViaUpfront)
                    {
                        SetUpPaymentOptions(true, false, true);
                    }
                    else
                    {
                        SetUpPaymentOptions(false, false, true);
                    }
                }

                // Only the first credit option counts, and since SetUpPaymentOptions adds it
                // first, the loop normally stops at once. Its enabled state requires the booster
                // charge to be no more than Credit; for example, a charge of 10 against a credit
                // of 8 disables both the option and the button. Without a credit option, the
                // button is enabled.
                foreach (var item in PaymentOptions)
                {
                    if (item is CreditPaymentViewModel)
                    {
                        (item as CreditPaymentViewModel).Charge = FormattedCharge;
                        (item as CreditPaymentViewModel).IsPayByCreditVisible = CreditApplies;
                        (item as CreditPaymentViewModel).IsPayByCreditEnabled = booster.Charge <= Credit;
                        MakePaymentButtonEnabled = (item as CreditPaymentViewModel).IsPayByCreditEnabled;
                        break;
                    }
                    else
                    {
                        MakePaymentButtonEnabled = true;
                    }
                }

                // Gifting with loyalty hides the add-to-bill area, while the non-gifting branch
                // below shows it with empty text.
                if (IsLoyaltySelected)
                {
                    AddToBillVisible = false;
                }


            }
            else
            {

                _selectedBoostUp = booster;
                FormattedCharge = booster.FormattedCharge;
                ProductName = booster.ProductName;
                ProductDescription = booster.ProductDescription;
                Charge = booster.Charge;
                LoyaltyPointCharge = booster.LoyaltyPointCharge;
                FormatedLoyaltyPointCharge = booster.FormatedLoyaltyPointCharge;
                IsLoyaltyPointNotAvailable = booster.IsLoyaltyPointNotAvailable;
                IsLoyaltySelected = booster.IsLoyaltySelected;
                LoyaltyEnable = !IsLoyaltySelected;
                CreditApplies = !booster.IsBalanceUnitTypeMoney;
                // Reloaded from the app on every non-gifting selection, so a change in account
                // type is picked up the next time a booster is tapped.
                isAccountPrepaid = App.IsAccountPrepaid;

                // A prepaid account pays upfront whether the product is prepaid ("Y") or not
                // ("N"). A PrepaidYn value other than "Y" or "N" matches none of these branches
                // and leaves the previous PaymentOptions in place.
                if (isAccountPrepaid && booster.PrepaidYn == "Y")
                {
                    SetupUpfrontPayments(booster);
                }
                else if (isAccountPrepaid && booster.PrepaidYn == "N")
                {
                    SetupUpfrontPayments(booster);
                }
                else if (!isAccountPrepaid && booster.PrepaidYn == "Y")
                {
                    // Postpaid account buying a prepaid product: cards are always fetched, and
                    // byInvoice follows the freshly loaded postpaidtoprepaidViaInvoice setting.
                    config = BusinessManager.GetConfig(true);
                    if (config.postpaidtoprepaidViaInvoice)
                    {
                        SetUpPaymentOptions(true, false, true);
                    }
                    else
                    {
                        SetUpPaymentOptions(true, false, false);
                    }

                }
                else if (!isAccountPrepaid && booster.PrepaidYn == "N")
                {
                    // Postpaid account buying a postpaid product: always by invoice, and cards are
                    // fetched only when payGiftPostpaidViaUpfront is set.
                    if (config.payGiftPostpaidViaUpfront)
                    {
                        SetUpPaymentOptions(true, false, true);
                    }
                    else
                    {
                        SetUpPaymentOptions(false, false, true);
                    }
                }

                foreach (var item in PaymentOptions)
                {
                    if (item is CreditPaymentViewModel)
                    {
                        (item as CreditPaymentViewModel).Charge = FormattedCharge;
                        (item as CreditPaymentViewModel).IsPayByCreditVisible = CreditApplies;
                        (item as CreditPaymentViewModel).IsPayByCreditEnabled = booster.Charge <= Credit;
                        MakePaymentButtonEnabled = (item as CreditPaymentViewModel).IsPayByCreditEnabled;
                        break;
                    }
                    else
                    {
                        MakePaymentButtonEnabled = true;
                    }
                }

                // For a prepaid own service, the offline toast and the button visibility are
                // worked out again after the credit loop, so the no-connection rule wins over the
                // enabled state set above.
                if (_service.Prepaid)
                {
                    if (IsOffline)
                    {
                        DependencyService.Get<IDisplayMessage>().ShowToastMessage(AppResources.OfflinePaymentPage, pelrevel.mobile.Message.MessageType.Error);
                    }

                    // if no internet connection, hide card payment option
                    MakePaymentButtonVisible = !paymentCardViewModel.ShowNoConnectionText && !(paymentCardViewModel.ShowNoPaymentMethodText && SelectedPaymentOption == "cardPayment");
                }

                // A loyalty selection shows the add-to-bill area with its text cleared, the same
                // as ToggleSections does.
                if (IsLoyaltySelected)
                {
                    AddToBillVisible = true;
                    AddToBillText = "";
                }
            }



        }

        private void SetupAddToBillPayment(BoostUp booster)
        {
            SetUpPaymentOptions(false, false, true);
        }

        /// <summary>
        /// Builds the options with the defaults (fetch cards, byInvoice false; preselection only
        /// when not gifting), then applies the same credit check as SelectedAddBoosterMethod. For
        /// example, a charge of 5 with a credit of 5 keeps credit enabled because the test is
        /// "&lt;=". Offline, it shows a toast and hides the button.
        /// </summary>
        public void SetupUpfrontPayments(BoostUp booster)
        {
            SetUpPaymentOptions();
            foreach (var item in PaymentOptions)
            {
                if (item is CreditPaymentViewModel)
                {
                    (item as CreditPaymentViewModel).Charge = FormattedCharge;
                    (item as CreditPaymentViewModel).IsPayByCreditVisible = CreditApplies;
                    (item as CreditPaymentViewModel).IsPayByCreditEnabled = booster.Charge <= Credit;
                    MakePaymentButtonEnabled = (item as CreditPaymentViewModel).IsPayByCreditEnabled;

                    break;
                }
                else
                {
                    MakePaymentButtonEnabled = true;
                }
            }

            if (IsOffline)
            {
                DependencyService.Get<IDisplayMessage>().ShowToastMessage(AppResources.OfflinePaymentPage, pelrevel.mobile.Message.MessageType.Error);
            }

            // if no internet connection, hide card payment option
            MakePaymentButtonVisible = !paymentCardViewModel.ShowNoConnectionText && !(paymentCardViewModel.ShowNoPaymentMethodText && SelectedPaymentOption == "cardPayment");
        }

        /// <summary>
        /// Completes a hosted-page payment by sending the gateway order id together with the
        /// selected booster's tariff. It needs both hostedPaymentDetails and _selectedBoostUp from
        /// Confirm. Unlike Confirm, a success here only shows a toast and does not refresh services
        /// or navigate.
        /// </summary>
        public async Task PostHostedTopUp()
        {
            IsBusy = true;

            try
            {
                int statusCode;

                if (IsSupportGifting)
                {
                    statusCode = await Task.Run(() => BusinessManager.PostHostedTopUpForGifting(hostedPaymentDetails.OrderId, _selectedBoostUp.TariffCode, _selectedBoostUp.TariffSx, _selectedBoostUp.TariffVersion, _gifteeService.AccessNo, BusinessManager.GetPersonalDetails()?.Id.ToString(), isAccountPrepaid, BusinessManager.GetPrimaryAccessNumber(), GiftMessage, false, StoredCardYN));
                }
                else
                {
                    statusCode = await Task.Run(() => BusinessManager.PostHostedTopUp(
                  hostedPaymentDetails.OrderId, _selectedBoostUp.TariffCode, _selectedBoostUp.TariffSx,
                  _selectedBoostUp.TariffVersion, _service.AccessNo, StoredCardYN));
                }

                IsBusy = false;

                if (statusCode == 0)
                {
                    DependencyService.Get<IDisplayMessage>().ShowToastMessage(IsSupportGifting? AppResources.GiftingSuccessMsg:AppResources.TopUpAdded, pelrevel.mobile.Message.MessageType.Success);
                }
                else
                {
                    // A non-zero status is reported with the order id on a second line of the
                    // message text.
                    SendUnsuccessful("TopUp Unsuccessful", AppResources.TopUpUnsuccessful + Environment.NewLine + hostedPaymentDetails.OrderId);
                }
            }
            catch (Exception ex)
            {
                var exceptionInfo = "";

                if (ex is ApiCallFailedException ex2)
                {
                    var message = ex2.HttpMessage;

                    if (message != null)
                    {
                        var code = message.StatusCode;
                        exceptionInfo = $" ({(int)message.StatusCode})";
                    }
                    // The analytics event joins the HTTP message and the order id with "|", and
                    // uses null-conditional access so a missing response or missing details still
                    // logs.
                    AnalyticsHelper.TrackEvent("HostedPayment", "PostHostedTopUpFailure", message?.ToString() + "|" + hostedPaymentDetails?.OrderId);
                }

                IsBusy = false;
                // Every exception, whether from the API or not, ends here with the API failure
                // text, any HTTP code and the order id.
                SendUnsuccessful("TopUp Unsuccessful", AppResources.ApiFailure + exceptionInfo + System.Environment.NewLine + hostedPaymentDetails?.OrderId);
            }
        }

        /// <summary>
        /// Tells the page that the purchase failed. MessagingCenter matches subscribers on the
        /// sender type, so a derived view model whose page subscribes with its own type overrides
        /// this.
        /// </summary>
        protected virtual void SendUnsuccessful(string message, string text)
        {
            // The message argument is the MessagingCenter message name, and "this" is the sender,
            // so subscribers must listen for the exact title, such as "TopUp Unsuccessful", with
            // this sender type.
            MessagingCenter.Send(this, message, text);
        }

        #endregion
        #region Hybrid WebView Actions
        public async void HybridWebViewNavigatingAsync(string url)
        {
            // Called for every navigation in the hosted page. Only a URL containing the success
            // indicator from Confirm triggers posting; with a null indicator nothing is posted.
            // hostedPaymentDetails itself must be non-null.
            if (hostedPaymentDetails.SuccessIndicator != null && url.Contains(hostedPaymentDetails.SuccessIndicator))
            {
                // The busy flag is set on a thread-pool thread, so its change notification is
                // raised off the UI thread.
                await Task.Run(() => IsBusy = true);

                // Pause to allow the gateway to receive/send the echo message - this means when we try to POST to the API the payment has been echoed and is live
                if (BusinessManager.GetConfig(true).GatewayPaymentType.Equals("cybersource"))
                {
                    await Task.Delay(5 * 1000);
                }

                // PostHostedTopUp catches its own exceptions, so the back button below is shown
                // again after both success and failure.
                await PostHostedTopUp();

                await Task.Run(() => IsBackVisible = true);
            }
        }

        public void HybridWebViewCancelButtonClick()
        {
            // Cancelling leaves the hosted page for the home page without posting anything, and
            // the back button stays as Confirm left it.
            App.GoToHomePage();
        }

        #endregion
    }
}
