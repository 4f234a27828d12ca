/*
 * Drives a screen that shows the user's primary service: its balances in a carousel, balance
 * groups, top-up and gifting actions, a title bar, renewal text and the amount owed or in credit.
 * FetchAllData loads everything on a worker thread and then calls the setup methods, which fill
 * bindable properties. Many of those properties are assigned through
 * Device.BeginInvokeOnMainThread so that bound views change on the UI thread. The setup steps
 * depend on shared state that FetchAllData prepares first: PrimaryServiceItem and the
 * "packageOrServiceUid" application property. The remaining commands push pages onto the
 * INavigation given to the constructor, or open external links for the advert and the promoted
 * app.
 */
using System;
using Xamarin.Forms;
using System.Linq;
using System.Threading.Tasks;
using pelrevel.mobile;
using pelrevel.mobile.BusinessLayer;
using System.Collections.Generic;
using Xamarin.Essentials;
using System.Windows.Input;
using Pelrevel.Helpers;
using System.Collections.ObjectModel;
using Pelrevel.ResX;
using Pelrevel.Views;
using static StateInformation;
using System.Xml.Serialization;
using Pelrevel.BusinessLayer.Model;
using Microsoft.AppCenter.Crashes;

namespace Pelrevel.ViewModels
{
    /// <summary>
    /// Every property setter stores the value and raises OnPropertyChanged under the property's own
    /// name, so bindings refresh. No setter compares the new value with the old one, so assigning
    /// the same value still raises a notification.
    /// </summary>
    public class OverviewViewModel : BaseViewModel, IRefreshableViewModel
    {
        private string _outstandingAmountValueString;
        private bool _outstandingAmountIsCredit;
        private string _outstandingAmountLabelString;
        private string _identifierText = string.Empty;
        private bool _paymentButtonVisible;
        private bool _billSummaryEnabled;
        /// <summary>
        /// Public field that SetupGifting sets to true only when no postpaid service is found.
        /// Writing it directly raises no change notification.
        /// </summary>
        public bool _isAccountPrepaid;

        private readonly INavigation _navigation;
        private BalanceItem _centreBalanceItem;
        private bool giftingVisible;
        private bool _giftingSubscribed;
        /// <summary>
        /// Public backing field of IsBeforeFirstBill. Writing it directly skips the notification
        /// that the property setter raises.
        /// </summary>
        public bool _isBeforeFirstBill;
        private bool _topupButtonVisible;
        private bool _outstandingValueVisible;
        private IEnumerable<BalanceItem> _carouselItems;
        private string _serviceTitleText;
        private string _renewalText;
        private bool _renewalVisible;
        private string _topUpButtonText;
        private ICommand _topUpButtonCommand;
        private ICommand _giftingCommand;
        private ICommand _walkthroughButtonCommand;
        private ICommand _accessNoClicked;
        private ICommand _productNameClicked;
        private string _advertUrl;
        private int _selectedBalanceGroupIndex;
        private bool _bGroupVisibilty;
        private ObservableCollection<string> _balanceGroups;
        private bool _noBalancesVisibility;
        /// <summary>
        /// Initial button text, used until WalkthroughButtonText is assigned.
        /// </summary>
        private string _walkthroughButtonText = "Start Walkthrough";
        private string _refreshText = string.Empty;
        private double advertHeight;
        private double phoneHeight;
        private double phoneWidth;
        private double halfPhoneWidth;
        private bool _isRefreshing;
        private bool _walkthroughVisibility;
        private string _walkthroughLabelText;

        private ThirdPartyApp _promotedAppItem;

        private bool promotedVisible;
        private bool isBannerVisible;
        private double bannerHeight;

        /// <summary>
        /// billSummaryEnabled is fixed for the life of this instance. It decides whether
        /// FetchAllData loads bills and the outstanding amount at all.
        /// </summary>
        public OverviewViewModel(INavigation navigation,
            bool billSummaryEnabled)
        {
            _navigation = navigation;
            _billSummaryEnabled = billSummaryEnabled;
            // The advert strip takes 12% of the device's scaled height. For example, a scaled
            // height of 800 gives 96.
            AdvertHeight = Helper.GetDeviceScaledHeight() * 0.12;
            this.AdvertClickCommand = new Command(() =>
            {
                // The work hops to a pool thread and then straight back to the main thread. The
                // launch itself always happens on the UI thread.
                Task.Run(() =>
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            try
                            {
                                // A malformed AdvertUrl makes the Uri constructor throw
                                // UriFormatException, which the catch below absorbs, so a bad link
                                // opens nothing instead of crashing.
                                Launcher.OpenAsync(new Uri(AdvertUrl));
                            }
                            catch (UriFormatException ex)
                            {
                                // ignore the promo
                            }
                        });
                    });
            });

            // The height is the scaled screen height times 1.185. For example, 800 gives 948. The
            // width is used as is, and HalfPhoneWidth is half of it, so 400 gives 200.
            PhoneHeight = Device.Info.ScaledScreenSize.Height * 1.185;
            PhoneWidth = Device.Info.ScaledScreenSize.Width;
            HalfPhoneWidth = PhoneWidth / 2;

            PromoClickCommand = new Command(async () =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        // Stays empty unless one of the fallback branches below builds a link. An
                        // empty string makes new Uri throw UriFormatException, which is caught, so
                        // nothing opens.
                        string appPkg = string.Empty;
                        // The first attempt hands the platform app handler the Android package
                        // name or the iOS app URL. The store fallback runs only when LaunchApp
                        // returns false.
                        string fallbackUrl = Device.RuntimePlatform == Device.Android
                            ? PromotedAppItem.android.packageName
                            : PromotedAppItem.iOS.appUrl;
                        IAppHandler handler = DependencyService.Get<IAppHandler>();
                        if (!handler.LaunchApp(fallbackUrl))
                        {
                            if(Device.RuntimePlatform == Device.iOS)
                            {
                                // On iOS the app URL is split at every colon. Only the text before
                                // the first colon and the piece right after it are used.
                                var values = PromotedAppItem.iOS.appUrl.Split(new char[] { ':' });
                                if (values.Length > 1)
                                {
                                    // The scheme part is swapped for Constants.AppStoreSchema and
                                    // the second piece is appended. For example, "abc:def" becomes
                                    // AppStoreSchema + "def". Any text after a second colon is
                                    // dropped. A URL with no colon leaves appPkg empty.
                                    appPkg = values[0].Replace(values[0], Constants.AppStoreSchema) + values[1];
                                }
                            }
                            else
                            {
                                // On Android the link is the configured appUrl with the package
                                // name appended. An appUrl "A" and a packageName "B" give "AB".
                                appPkg = PromotedAppItem.android.appUrl + fallbackUrl;
                            }

                            Launcher.OpenAsync(new Uri(appPkg));
                        }
                    }
                    catch (UriFormatException ex)
                    {
                        // ignore the promo
                    }
                });
            });
        }


        public string OutstandingAmountValueString
        {
            get => _outstandingAmountValueString;
            set
            {
                _outstandingAmountValueString = value;
                OnPropertyChanged("OutstandingAmountValueString");
            }
        }

        public bool OutstandingAmountIsCredit
        {
            get => _outstandingAmountIsCredit;
            set
            {
                _outstandingAmountIsCredit = value;
                OnPropertyChanged("OutstandingAmountIsCredit");
            }
        }

        public string OutstandingAmountLabelString
        {
            get => _outstandingAmountLabelString;
            set
            {
                _outstandingAmountLabelString = value;
                OnPropertyChanged("OutstandingAmountLabelString");
            }
        }

        public bool PaymentButtonVisible
        {
            get => _paymentButtonVisible;
            set
            {
                _paymentButtonVisible = value;
                OnPropertyChanged("PaymentButtonVisible");
            }
        }

        /// <summary>
        /// A new Command is created every time this property is read. It pushes the payment page
        /// onto the stored navigation stack.
        /// </summary>
        public ICommand PaymentButtonCommand => new Command(() => _navigation.PushAsync(new MakePaymentPage()));

        public bool GiftingVisible
        {
            get => giftingVisible;
            set
            {
                giftingVisible = value;
                // Assigning IsBannerVisible here ignores the value. That setter recomputes the
                // banner from both GiftingVisible and PromotedVisible, so the gifting flag is
                // stored first.
                IsBannerVisible = value;
                OnPropertyChanged("GiftingVisible");
                OnPropertyChanged("IsBannerVisible");
            }
        }

        

        public bool IsBeforeFirstBill
        {
            get => _isBeforeFirstBill;
            set
            {
                _isBeforeFirstBill = value;
                OnPropertyChanged("IsBeforeFirstBill");
            }
        }

        public bool TopupButtonVisible
        {
            get => _topupButtonVisible;
            set
            {
                _topupButtonVisible = value;
                OnPropertyChanged("TopupButtonVisible");
            }
        }

        public bool OutstandingValueVisible
        {
            get => _outstandingValueVisible;
            set
            {
                _outstandingValueVisible = value;
                OnPropertyChanged("OutstandingValueVisible");
            }
        }

        public BalanceItem CentreBalanceItem
        {
            get => _centreBalanceItem;
            set
            {
                _centreBalanceItem = value;
                OnPropertyChanged("CentreBalanceItem");
            }
        }

        public IEnumerable<BalanceItem> CarouselItems
        {
            get => _carouselItems;
            set
            {
                _carouselItems = value;
                OnPropertyChanged("CarouselItems");
            }
        }

        public string ServiceTitleText
        {
            get => _serviceTitleText;
            set
            {
                _serviceTitleText = value;
                OnPropertyChanged("ServiceTitleText");
            }
        }

        public string RenewalText
        {
            get => _renewalText;
            set
            {
                _renewalText = value;
                OnPropertyChanged("RenewalText");
            }
        }

        public bool RenewalVisible
        {
            get => _renewalVisible;
            set
            {
                _renewalVisible = value;
                OnPropertyChanged("RenewalVisible");
            }
        }

        public string IdentifierText
        {
            get => _identifierText;
            set
            {
                _identifierText = value;
                OnPropertyChanged("IdentifierText");
            }
        }

        public string TopUpButtonText
        {
            get => _topUpButtonText;
            set
            {
                _topUpButtonText = value;
                OnPropertyChanged("TopUpButtonText");
            }
        }

        public ICommand TopUpButtonCommand
        {
            get => _topUpButtonCommand;
            set
            {
                _topUpButtonCommand = value;
                OnPropertyChanged("TopUpButtonCommand");
            }
        }

        public ICommand GiftingCommand
        {
            get => _giftingCommand;
            set
            {
                _giftingCommand = value;
                OnPropertyChanged("GiftingCommand");
            }
        }

        public ICommand WalkthroughButtonCommand
        {
            get => _walkthroughButtonCommand;
            set
            {
                _walkthroughButtonCommand = value;
                OnPropertyChanged("WalkthroughButtonCommand");
            }
        }

        public ICommand AccessNoClicked
        {
            get => _accessNoClicked;
            set
            {
                _accessNoClicked = value;
                OnPropertyChanged("AccessNoClicked");
            }
        }


        public ICommand ProductNameClicked
        {
            get => _productNameClicked;
            set
            {
                _productNameClicked = value;
                OnPropertyChanged("ProductNameClicked");
            }
        }

        public string AdvertUrl
        {
            get => _advertUrl;
            set
            {
                _advertUrl = value;
                OnPropertyChanged("AdvertUrl");
            }
        }

        public ICommand AdvertClickCommand { get; }

        public ICommand PromoClickCommand { get; }

        public int SelectedBalanceGroupIndex
        {
            get => _selectedBalanceGroupIndex;
            set
            {
                _selectedBalanceGroupIndex = value;
                OnPropertyChanged("SelectedBalanceGroupIndex");
            }
        }

        public bool BGroupVisibilty
        {
            get => _bGroupVisibilty;
            set
            {
                _bGroupVisibilty = value;
                OnPropertyChanged("BGroupVisibilty");
            }
        }

        public ObservableCollection<string> BalanceGroups
        {
            get => _balanceGroups;
            set
            {
                _balanceGroups = value;
                OnPropertyChanged("BalanceGroups");
            }
        }

        public bool NoBalancesVisibility
        {
            get => _noBalancesVisibility;
            set
            {
                _noBalancesVisibility = value;
                OnPropertyChanged("NoBalancesVisibility");
            }
        }

        /// <summary>
        /// Set at the start of each FetchAllData pass. All setup methods and the page-pushing
        /// commands read it afterwards.
        /// </summary>
        public ServiceItem PrimaryServiceItem { get; set; }

        public double AdvertHeight
        {
            get { return advertHeight; }
            set
            {
                advertHeight = value;
                OnPropertyChanged("AdvertHeight");
            }
        }

        public double PhoneHeight
        {
            get { return phoneHeight; }
            set
            {
                phoneHeight = value;
                OnPropertyChanged("PhoneHeight");
            }
        }

        public double PhoneWidth
        {
            get { return phoneWidth; }
            set
            {
                phoneWidth = value;
                OnPropertyChanged("PhoneWidth");
            }
        }

        public double HalfPhoneWidth
        {
            get { return halfPhoneWidth; }
            set
            {
                halfPhoneWidth = value;
                OnPropertyChanged("HalfPhoneWidth");
            }
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                _isRefreshing = value;
                OnPropertyChanged("IsRefreshing");
            }
        }

        public bool WalkthroughVisibility
        {
            get => _walkthroughVisibility;
            set
            {
                _walkthroughVisibility = value;
                OnPropertyChanged("WalkthroughVisibility");
            }
        }

        public string WalkthroughButtonText
        {
            get => _walkthroughButtonText;
            set
            {
                _walkthroughButtonText = value;
                OnPropertyChanged("WalkthroughButtonText");
            }
        }

        public string WalkthroughLabelText
        {
            get => _walkthroughLabelText;
            set
            {
                _walkthroughLabelText = value;
                OnPropertyChanged("WalkthroughLabelText");
            }
        }

        public ThirdPartyApp PromotedAppItem
        {
            get => _promotedAppItem;
            set
            {
                _promotedAppItem = value;
                OnPropertyChanged("PromotedAppItem");
            }
        }

        

        public bool PromotedVisible
        {
            get => promotedVisible;
            set
            {
                promotedVisible = value;
                IsBannerVisible = value;
                OnPropertyChanged("PromotedVisible");
                OnPropertyChanged("IsBannerVisible");
            }
        }

        /// <summary>
        /// The value passed in is never used. The banner is shown if either the promoted-app banner
        /// or the gifting banner is visible.
        /// </summary>
        public bool IsBannerVisible
        {
            get => isBannerVisible;
            set
            {
                isBannerVisible = PromotedVisible || GiftingVisible ? true : false;


                // The banner height is 26% of the phone width. A width of 400 gives 104. It is
                // recalculated every time either banner flag changes.
                BannerHeight = (PhoneWidth * 26 / 100);

                OnPropertyChanged("IsBannerVisible");
            }
        }

        public double BannerHeight
        {
            get { return bannerHeight; }
            set
            {
                bannerHeight = value;
                OnPropertyChanged("BannerHeight");
            }
        }

        /// <summary>
        /// Each read of this property builds a new Command. IsRefreshing stays true while
        /// FetchAllData runs, and FetchAllData reads it to decide whether to show the busy state.
        /// </summary>
        public ICommand RefreshCommand => new Command(async () =>
        {
            IsRefreshing = true;
            try
            {
                // ApiCallFailedException is the only exception type caught here. IsRefreshing is
                // cleared afterwards whether or not that exception occurred.
                await FetchAllData();
            }
            catch (ApiCallFailedException)
            {
                // Nothing stored and no answer: the page stops being busy.
                IsBusy = false;
            }
            IsRefreshing = false;
        });

        public string RefreshText
        {
            get => _refreshText;
            set
            {
                _refreshText = value;
                OnPropertyChanged("RefreshText");
            }
        }

        public async Task FetchAllData()
        {
            // The whole load runs on a pool thread. Property setters called directly here raise
            // their notifications off the UI thread, and that is why many setup steps marshal
            // their assignments to the main thread.
            await Task.Run(() =>
            {
                if (!App.IsAuthServiceEmpty)
                {
                    //Data is not downloaded in background - show to the user that we are busy while the screen is refreshing
                    //because otherwise they will see an empty screen with this spinner in the top right corner.
                    if (FirstAppearanceFlag || !IsRefreshing)
                    {
                        IsBusy = true;
                    }

                    try
                    {
                        // The primary service is fetched by the primary access number. Everything
                        // else in this try block depends on it, so a failure here skips the
                        // balance, top-up, carousel and title bar setup.
                        PrimaryServiceItem = BusinessManager.GetPrimaryService(BusinessManager.GetPrimaryAccessNumber());
                        // A package equipment uid greater than 0 takes priority over the service's
                        // own equipment uid. For example, PackageEquipUid 0 and EquipUid 42 stores
                        // 42.
                        long packageOrServiceUid =
                            PrimaryServiceItem.PackageEquipUid > 0 ? PrimaryServiceItem.PackageEquipUid : PrimaryServiceItem.EquipUid;

                        // This is stored in the application properties so that the
                        // ViewPackagesPage command built in SetUpTitleBarNumberAndServiceName can
                        // read it when tapped.
                        Application.Current.Properties["packageOrServiceUid"] = packageOrServiceUid;

                        // Balance groups are set up before the carousel. The carousel opens on
                        // group 0, the same index that SetupBalanceGroups selects.
                        SetupBalanceGroups();
                        SetupTopUpButton();
                        SetUpCarousel();
                        SetUpTitleBarNumberAndServiceName();
                    }
                    catch (Exception e)
                    {
                    }

                    try
                    {
                        if (_billSummaryEnabled)
                        {
                            var bills = BusinessManager.GetBills();
                            // An empty bill list marks the account as not yet billed.
                            IsBeforeFirstBill = bills.Count == 0;
                            SetupOutstandingAmount();
                        }

                        // These steps run whether or not bill summary is enabled. Their failures
                        // are swallowed, and IsBusy is still cleared below.
                        SetupAccountType();
                        SetupGifting();
                    
                        RefreshText = RefreshManager.GetLastRefreshStringFormatted(RefreshType.ServiceSingle);
                    }
                    catch (Exception e)
                    {
                    }
                    IsBusy = false;
                }
                else
                {
                    // With no authenticated service, only a toast is shown. IsBusy is neither set
                    // nor cleared on this path.
                    Helper.ShowToastMassage(AppResources.NoActiveService);
                }

            });
        }

        private void SetUpCarousel()
        {
            // If the service has no unique balances, the carousel is emptied, the top-up button is
            // hidden and the "no balances" view is shown before the method returns.
            if (PrimaryServiceItem.GetUniqueBalances().Count < 1) // no valid balances to display
            {
                NoBalancesVisibility = true;
                CarouselItems = null;
                TopupButtonVisible = false;
                return;
            }
            else
            {
                NoBalancesVisibility = false;
            }

            // When the service has balance groups, the carousel starts with the balances of the
            // first group name. Otherwise it shows all unique balances.
            var balanceList  = PrimaryServiceItem.BalanceGroupNames.Count > 0 ?
                PrimaryServiceItem.BalancesOfTypeX[PrimaryServiceItem.BalanceGroupNames[0]] : PrimaryServiceItem.GetUniqueBalances();
            
            BalanceItem[] balanceListSorted = BalanceSortForCarousel(balanceList);

            // Spend-control icons are placed only when the switch is "On" and the service has at
            // least one spending limit.
            if (CoreSettings.Current.FuncSwitchSpendControlsOnOff.Equals("On") && 
                PrimaryServiceItem.GetSpendingLimits() != null && PrimaryServiceItem.GetSpendingLimits().Count > 0)
            {
                EnableSpendControlIcons(balanceListSorted);
            }

            // Balance-transfer icon positions are set after spend-control icons because the
            // transfer position depends on ShowSpendControlIcon.
            if(CoreSettings.Current.FuncSwitchBalancetransferOnOff.Equals("On"))
            {
                EnableBalanceControlIcons(balanceListSorted);
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                // The sorted array is published on the UI thread only after all icon flags and
                // positions are set on its items.
                CarouselItems = balanceListSorted;
            });
        }

        /// <summary>
        /// Replaces the carousel with the balances of the newly selected group. An index outside
        /// the group list, such as -1 when nothing is picked, leaves the carousel unchanged.
        /// </summary>
        public void BalanceGroupIndexChanged()
        {
            if (SelectedBalanceGroupIndex >= 0 && SelectedBalanceGroupIndex < PrimaryServiceItem.BalanceGroupNames.Count)
            {
                var balanceList = PrimaryServiceItem.BalancesOfTypeX[ PrimaryServiceItem.BalanceGroupNames[SelectedBalanceGroupIndex] ];
                var balanceListSorted = BalanceSortForCarousel(balanceList);

                Device.BeginInvokeOnMainThread(() =>
                {
                    CarouselItems = balanceListSorted;
                });
            }

            
        }
        /// <summary>
        /// Places the first item in the middle and fans the rest out alternately to the left and
        /// right. For 5 items: the centre is 2, item0 goes to 2, item1 to 1, item2 to 3, item3 to
        /// 0, item4 to 4. For 4 items: the centre is 2, and items 0 to 3 go to 2, 1, 3, 0. The list
        /// must hold at least one item, because balanceList[0] is read unconditionally.
        /// </summary>
        public BalanceItem[] BalanceSortForCarousel(List<BalanceItem> balanceList)
        {
            int increment = 1;
            bool changeFlag = true;
            BalanceItem[] balanceListSorted = new BalanceItem[balanceList.Count];
            int centerIndex = balanceListSorted.Length / 2;
            balanceListSorted[centerIndex] = balanceList[0];

            for (int i = 1; i < balanceList.Count; i++)
            {
                if (changeFlag)
                {
                    balanceListSorted[centerIndex - increment] = balanceList[i];
                }
                else
                {
                    balanceListSorted[centerIndex + increment] = balanceList[i];
                }

                changeFlag = !changeFlag;
                // The distance from the centre grows only after a left and a right slot have both
                // been filled.
                if (changeFlag)
                {
                    increment += 1;
                }
            }

            return balanceListSorted;
        }

        private void SetupTopUpButton()
        {
            // The top-up button appears only when the boost switch is "On", the token is not
            // service-access-only, and the primary service has at least one unique balance.
            // Otherwise the method returns and the previous button state is kept.
            bool functionBoostOn = CoreSettings.Current.FuncSwitchBoostsOnOff.Equals("On") ? true : false;

            //if the user has an account/primary service without a balance, we cannot set up the boost button.
            if (functionBoostOn && !BusinessManager.GetAuth(true).Token.ServiceAccessOnly && 
                PrimaryServiceItem != null && PrimaryServiceItem.GetUniqueBalances().Count > 0)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Prepaid services get the top-up label, and all others get the booster label.
                    TopUpButtonText = PrimaryServiceItem.Prepaid ? AppResources.AddTopUp : AppResources.AddBooster;
                    TopUpButtonCommand = new Command(() =>
                    {
                        // _centreBalanceItem is read when the button is tapped, not when the
                        // command is built, so the page opens with whichever centre balance is
                        // current at that moment.
                        _navigation.PushAsync(new AddBoosterToBalance(PrimaryServiceItem, _centreBalanceItem));
                    });
                    TopupButtonVisible = true;
                });
            }
            else
            {
                return;
            }
        }

        private void SetupAccountType() //if there are any postpaid services, prepaidAccount flag needs to be false
        {
            try
            {
                // The account counts as prepaid only when none of its services is postpaid. An
                // empty service list therefore sets IsAccountPrepaid to true.
                var postpaidServices = BusinessManager.GetAllServices().FindAll(x => x.Prepaid == false);
                if (postpaidServices != null && postpaidServices.Count > 0)
                {
                    App.IsAccountPrepaid = false;
                }
                else
                {
                    App.IsAccountPrepaid = true;
                }
            }
            catch (Exception ex)
            {
                // On any exception, such as a failed service fetch, the warning is logged and
                // App.IsAccountPrepaid keeps its previous value.
                Helper.Logger.Warn("PelrevelApp", "Overviewmodel - Exception fetching All Services: " + ex.Message);
            }
        }

        private void SetupGifting()
        {
            // Gifting is set up only when the gifting switch is "On", the account is not limited
            // to service-level access, and a primary service exists. Otherwise nothing changes.
            bool functionGiftingOn = CoreSettings.Current.FuncSwitchGiftingOnOff.Equals("On") ? true : false;

            //if the user from this account is a guest, we cannot set up the gifting button.
            if (functionGiftingOn && !App.IsAccountServiceLevelAccessOnly && PrimaryServiceItem != null) 
            {
                //check for prepaid account,
                var postpaidServices = BusinessManager.GetAllServices().FindAll(x => x.Prepaid == false);
                if (postpaidServices != null && postpaidServices.Count > 0)
                {
                    _isAccountPrepaid = false;
                }
                else
                {
                    _isAccountPrepaid = true;
                }
               
               // The flag makes sure the Gifting message handler is registered only once per
               // instance, even though FetchAllData calls this method on every refresh. Without
               // it, each refresh would add another handler and push duplicate pages.
               if (!_giftingSubscribed)
               {
               _giftingSubscribed = true;
               // The subscriber object and the message name are both AppResources.Gifting. The
               // handler opens the same gifting page as GiftingCommand.
               MessagingCenter.Subscribe<string>(AppResources.Gifting, AppResources.Gifting, (sender) =>
                {
                    _navigation.PushAsync(new AddGiftingToBooster(this, PrimaryServiceItem));
                });
               }

                  // The gifting banner shows only when ShowBannerImageYN is "Y". Setting it also
                  // recalculates IsBannerVisible and BannerHeight.
                  GiftingVisible = CoreSettings.Current.ShowBannerImageYN.Equals("Y") ? true : false;
                    GiftingCommand = new Command(() =>
                    {
                        _navigation.PushAsync(new AddGiftingToBooster(this, PrimaryServiceItem));
                    });
            }
            else
            {
                return;
            }
        }

        private void SetUpTitleBarNumberAndServiceName()
        {
            try
            {
               
                // The product-name tap command is set only when package viewing is "On" and the
                // token is not service-access-only. Otherwise any earlier command stays in place.
                if (CoreSettings.Current.FuncSwitchViewPackagesOnOff.Equals("On") && !BusinessManager.GetAuth(true).Token.ServiceAccessOnly)
                {
                    ProductNameClicked = new Command(() =>
                    {
                        // The uid stored by FetchAllData is read from the application properties
                        // at tap time and converted to Int32 for the page.
                        _navigation.PushAsync(new ViewPackagesPage(
                            Convert.ToInt32(Application.Current.Properties["packageOrServiceUid"])
                        ));
                    });
                }

                if (PrimaryServiceItem.BandwidthQuotaEnabled)
                {
                    // The bandwidth figure and its unit are joined with no space between them. For
                    // example, ServiceType "Fibre", Bandwidth 100 and unit "Mbps" with quota 500
                    // "GB" give "Fibre 100Mbps 500GB". An unlimited service shows the Unlimited
                    // text in place of the quota.
                    ServiceTitleText = PrimaryServiceItem.IsUnlimited ? PrimaryServiceItem.ServiceType + " " 
                        + PrimaryServiceItem.Bandwidth + PrimaryServiceItem.BandwidthUnit + " " + AppResources.Unlimited :
                        PrimaryServiceItem.ServiceType + " " + PrimaryServiceItem.Bandwidth + PrimaryServiceItem.BandwidthUnit
                            + " " + PrimaryServiceItem.Quota + PrimaryServiceItem.QuotaUnit;
                }
                else
                {
                    ServiceTitleText = PrimaryServiceItem.ServiceType;
                }

                // Renewal details are shown only for recurring prepaid services. For other
                // activity values, RenewalText keeps whatever it held before.
                RenewalVisible = PrimaryServiceItem.RecurringPrepaid;
                if (RenewalVisible)
                {
                    switch (PrimaryServiceItem.Activity)
                    {
                        case ServiceItem.ActivityType.Active:
                            ServiceTitleText = ServiceTitleText + " - " + AppResources.Active;
                            // Only the Active case includes the next recurring date. The
                            // non-renewing cases format just the charge for the tariff period.
                            RenewalText = string.Format(AppResources.OverviewActiveDesc,
                                Helper.GetFormattedRentalCharge(PrimaryServiceItem.FormattedRecurCharge.Value,
                                    PrimaryServiceItem.TariffPeriod),
                                PrimaryServiceItem.FormattedRecurDate);
                            break;
                        case ServiceItem.ActivityType.ActiveNonRenewing:
                            ServiceTitleText = ServiceTitleText + " - " + AppResources.Active;
                            RenewalText = string.Format(AppResources.OverviewActiveNonRenewingDesc,
                                Helper.GetFormattedRentalCharge(PrimaryServiceItem.FormattedRecurCharge.Value,
                                    PrimaryServiceItem.TariffPeriod));
                            break;
                        case ServiceItem.ActivityType.InactiveNonRenewing:
                            ServiceTitleText = ServiceTitleText + " - " + AppResources.Inactive;
                            RenewalText = string.Format(AppResources.OverviewInactiveDesc,
                                Helper.GetFormattedRentalCharge(PrimaryServiceItem.FormattedRecurCharge.Value,
                                    PrimaryServiceItem.TariffPeriod));
                            break;
                    }
                }

                IdentifierText = PrimaryServiceItem.Identifier;

                //If there are multiple services for the user, show the following image.
                AuthServicesList servicesAvailable = BusinessManager.GetServicesForUser();
                // With more than one service available, a down arrow is appended to the identifier
                // and tapping it opens service selection. With one service or none,
                // AccessNoClicked is left as it was.
                if (servicesAvailable?.AuthServices?.Count > 1) 
                {
                    //Setup the command for when the view is touched.
                    AccessNoClicked = new Command(() =>
                    {
                        _navigation.PushAsync(new ServiceSelectionPage(servicesAvailable, this), false);
                    });

                    IdentifierText = IdentifierText + " ▼";
                }
            }
            catch (ApiCallFailedException ex)
            {
                // Only API failures are reported to App Center here. Any other exception
                // propagates to FetchAllData, which swallows it.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, new Dictionary<string, string>
                {
                    { "Type", "ApiCallFailedException" },
                    { "Reason",  "Could not fetch title bar data from API." }
                });
            }
        }

        private void SetupOutstandingAmount()
        {
            PersonalDetails _pd = BusinessManager.GetPersonalDetails();
            string outstandingAmount = _pd.GetOutstandingAmount();
            decimal outstandingAmountLong = _pd.GetOutstandingValue();

            // A negative outstanding value means the account is in credit. For example, -12.50
            // marks credit.
            OutstandingAmountIsCredit = outstandingAmountLong < 0;
            // First pass: the payment button needs both the payments switch and the
            // advance-payments switch to be "On". This value stays in force when nothing is owed
            // or the account is in credit.
            PaymentButtonVisible = (bool)(CoreSettings.Current.FuncSwitchPaymentsOnOff.Equals("On") 
                && CoreSettings.Current.FuncSwitchAdvancePaymentsOnOff.Equals("On"));

            // An empty amount string means nothing is owed. The value is hidden and the "nothing
            // outstanding" label is shown.
            if (string.IsNullOrEmpty(outstandingAmount))
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    OutstandingAmountLabelString = AppResources.NothingOutstanding;
                    OutstandingValueVisible = false;
                });
                return;
            }

            if (outstandingAmountLong < 0)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    OutstandingAmountValueString = outstandingAmount;
                    OutstandingAmountLabelString = AppResources.InCredit;
                    OutstandingValueVisible = true;
                });
                return;
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                OutstandingAmountValueString = outstandingAmount;
                OutstandingAmountLabelString = AppResources.OutstandingAmount;
                OutstandingValueVisible = true;
                // When money is owed, the payment button depends only on the payments switch, so
                // it can appear even with advance payments off.
                PaymentButtonVisible = (bool)CoreSettings.Current.FuncSwitchPaymentsOnOff.Equals("On");
            });
        }

        private void SetupBalanceGroups()
        {
            List<string> balanceGroups = PrimaryServiceItem.BalanceGroupNames;
            // A fresh collection is assigned at once. Its items are then queued one by one onto
            // the main thread, so the UI-bound collection is only changed on the UI thread.
            BalanceGroups = new ObservableCollection<string>();
            if (balanceGroups?.Count > 0)
            {
                foreach (string balanceGroup in balanceGroups)
                {
                    Device.BeginInvokeOnMainThread(() => BalanceGroups.Add(balanceGroup));
                }
                // The group selection and visibility are queued after the item additions, so index
                // 0 refers to an item that is already present.
                Device.BeginInvokeOnMainThread(() =>
                {
                    this.SelectedBalanceGroupIndex = 0;
                    BGroupVisibilty = true;
                });
            }
            else
            {
                // With no groups, or a null group list, the group picker is hidden.
                Device.BeginInvokeOnMainThread(()=> this.BGroupVisibilty = false);
            }
            
        }

        private void EnableSpendControlIcons(BalanceItem[] balanceList)
        {
            foreach (var balance in balanceList)
            {
                // Only balances whose unit system code is "MONEY" get a spend-control icon.
                if (balance.UnitSystemCd.Equals("MONEY"))
                {
                    balance.ShowSpendControlIcon = true;
                    // Boostable balances put the icon at (1, 0.48), and all others at (0.88,
                    // 0.12). The size is 0.225 by 0.225 in both cases.
                    balance.SpendControlIconPosition = new Rectangle(
                        balance.Boostable ? 1 : 0.88, balance.Boostable ? 0.48 : 0.12, 0.225, 0.225);
                }
            }
        }

        public void FetchPromotedApp()
        {
            try
            {
                // Picks the first third-party app whose promoted value, compared in lower case,
                // equals AppResources.Yes. A null app list or no match leaves PromotedAppItem
                // null.
                PromotedAppItem =
                    BusinessManager.GetMoreApp().thirdPartyApps?.FirstOrDefault(
                    x => x.promoted?.ToLower() == AppResources.Yes.ToLower());
                // The promoted banner shows only when the chosen app has a non-empty promotion
                // image URL. Any exception leaves both values unchanged.
                PromotedVisible = !string.IsNullOrEmpty(PromotedAppItem?.promotionImageUrl);
            }
            catch (Exception ex)
            {
            }
        }

        private void EnableBalanceControlIcons(BalanceItem[] balanceList)
        {
            foreach (var balance in balanceList)
            {
                // The transfer icon moves to avoid the other icons. If a balance has both a boost
                // and a spend icon, it goes to (0.86, 0.82). If it has exactly one of them, it
                // goes to (1, 0.48). If it has neither, it goes to (0.88, 0.12). Every balance
                // gets a position, whether or not it shows the icon.
                balance.BalanceTransferIconPosition = new Rectangle(
                        balance.Boostable && balance.ShowSpendControlIcon ? 0.86 : (
                            balance.Boostable || balance.ShowSpendControlIcon ? 1: 0.88),
                        balance.Boostable && balance.ShowSpendControlIcon ? 0.82 : 
                            (balance.Boostable || balance.ShowSpendControlIcon ? 0.48 : 0.12), 0.225, 0.225);
            }
        }
    }
}
