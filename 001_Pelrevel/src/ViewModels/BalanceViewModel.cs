using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using pelrevel.mobile;
using pelrevel.mobile.BusinessLayer;
using pelrevel.mobile.BusinessLayer.Model;
using Pelrevel.Helpers;
using Pelrevel.ResX;
using Pelrevel.Views;
using Xamarin.Forms;

namespace Pelrevel.ViewModels
{
    /// <summary>
    /// Balance details: the balance's figures and top-ups, the booster, usage and transfer buttons,
    /// and the service's spend limits with the popups that set or remove one.
    /// </summary>
    public class BalanceViewModel : BaseViewModel
    {
        private readonly INavigation navigationRef;
        private readonly BalanceItem balance;
        private ServiceItem service;
        private SpendControl selectedSpendControl;
        private List<SpendControl> spendControls;
        private bool isTopUpsVisible;
        private bool isSpendLimit;
        private bool isPopupVisible;
        private bool isRemoveSpendLimitPopUpVisible;
        private string popUpTitle;
        private string popUpCurrentSpent;
        private string popUpExistingLimit;
        private string popUpResetsOn;
        private string popUpNewLimitEntered;
        private bool popUpIsSetByOperator;

        public BalanceViewModel(INavigation navigation, BalanceItem balanceItem, ServiceItem serviceItem)
        {
            navigationRef = navigation;
            balance = balanceItem;
            service = serviceItem;

            ServiceType = service.ServiceType;
            Percentage = balance.Percentage;
            BalanceImage = balance.BalanceImage;
            Amount = balance.CarouselTopText;
            Remaining = balance.CarouselBottomTextWithDetail;

            BoosterBtnVisibility = balance.Boostable;
            BoosterBtnText = service.Prepaid ? AppResources.AddTopUp : AppResources.AddBooster;
            TopUpsHeaderText = service.Prepaid ? AppResources.TopUps : AppResources.Boosters;
            UsageBtnVisibility = CoreSettings.Current.FuncSwitchViewUsageOnOff.Equals("On");
            IsBalancetransfer = CoreSettings.Current.FuncSwitchBalancetransferOnOff.Equals("On") && balance.BalanceTransferable;
            // Same rule as the spend-control icon on the services and overview tabs.
            SpendControlViewVisibility = balance.UnitSystemCd.Equals(Constants.Money) && CoreSettings.Current.FuncSwitchSpendControlsOnOff.Equals("On")
                && service.GetSpendingLimits() != null && service.GetSpendingLimits().Count > 0;

            // One row per top-up, soonest expiry first, e.g. "€5.00 out of €10.00" / "Expires on 01/07/2031".
            BalanceValidity = (balance.BalanceInstances ?? new List<BalanceInstance>()).OrderBy(i => i.ToDt).Select(i => new TopUpValidity
            {
                BalanceAmount = Format(i.Value) + AppResources.OutOf + Format(i.InitialValue),
                BalanceExpiry = AppResources.ExpiresOn + " " + FormatDate(i.ToDt)
            }).ToList();
            Height = BalanceValidity.Count * 40;

            BoosterCommand = new Command(() => navigationRef.PushAsync(new AddBoosterToBalance(service, balance)));
            UsageCommand = new Command(() => navigationRef.PushAsync(new UsagePage(new BalanceUsageViewModel(balance, service))));
            TransferBalanceCommand = new Command(() => navigationRef.PushAsync(new BalanceTransferPage(navigationRef, balance)));
            ViewTopupHeaderClickCommand = new Command(() => IsTopUpsVisible = !IsTopUpsVisible);
            ChangeSpandLimitClickCommand = new Command(() => IsSpendLimit = !IsSpendLimit);
            ConfirmCommand = new Command(Confirm);
            RejectCommand = new Command(ClosePopups);

            SetSpendControls();
        }

        #region Balance figures and buttons

        public string ServiceType { get; }
        public int Percentage { get; }
        public string BalanceImage { get; }
        public string Amount { get; }
        public string Remaining { get; }
        public bool BoosterBtnVisibility { get; }
        public string BoosterBtnText { get; }
        public bool UsageBtnVisibility { get; }
        public bool IsBalancetransfer { get; }
        public bool SpendControlViewVisibility { get; }
        public string TopUpsHeaderText { get; }
        public List<TopUpValidity> BalanceValidity { get; }
        public double Height { get; }

        public ICommand BoosterCommand { get; }
        public ICommand UsageCommand { get; }
        public ICommand TransferBalanceCommand { get; }
        public ICommand ViewTopupHeaderClickCommand { get; }
        public ICommand ChangeSpandLimitClickCommand { get; }

        public bool IsTopUpsVisible
        {
            get { return isTopUpsVisible; }
            set { isTopUpsVisible = value; OnPropertyChanged(nameof(IsTopUpsVisible)); }
        }

        public bool IsSpendLimit
        {
            get { return isSpendLimit; }
            set { isSpendLimit = value; OnPropertyChanged(nameof(IsSpendLimit)); }
        }

        #endregion

        #region Spend limits

        public List<SpendControl> SpendControls
        {
            get { return spendControls; }
            set { spendControls = value; OnPropertyChanged(nameof(SpendControls)); }
        }

        public ICommand ConfirmCommand { get; }
        public ICommand RejectCommand { get; }

        public bool IsPopupVisible
        {
            get { return isPopupVisible; }
            set { isPopupVisible = value; OnPropertyChanged(nameof(IsPopupVisible)); OnPropertyChanged(nameof(IsAnyPopUpVisible)); }
        }

        public bool IsRemoveSpendLimitPopUpVisible
        {
            get { return isRemoveSpendLimitPopUpVisible; }
            set { isRemoveSpendLimitPopUpVisible = value; OnPropertyChanged(nameof(IsRemoveSpendLimitPopUpVisible)); OnPropertyChanged(nameof(IsAnyPopUpVisible)); }
        }

        public bool IsAnyPopUpVisible => IsPopupVisible || IsRemoveSpendLimitPopUpVisible;

        public string PopUpTitle
        {
            get { return popUpTitle; }
            set { popUpTitle = value; OnPropertyChanged(nameof(PopUpTitle)); }
        }

        public string PopUpCurrentSpent
        {
            get { return popUpCurrentSpent; }
            set { popUpCurrentSpent = value; OnPropertyChanged(nameof(PopUpCurrentSpent)); }
        }

        public string PopUpExistingLimit
        {
            get { return popUpExistingLimit; }
            set { popUpExistingLimit = value; OnPropertyChanged(nameof(PopUpExistingLimit)); }
        }

        public string PopUpResetsOn
        {
            get { return popUpResetsOn; }
            set { popUpResetsOn = value; OnPropertyChanged(nameof(PopUpResetsOn)); }
        }

        public string PopUpNewLimit => AppResources.NewLimit;

        /// <summary>
        /// The amount typed into the popup; only whole amounts of the currency are limits.
        /// </summary>
        public string PopUpNewLimitEntered
        {
            get { return popUpNewLimitEntered; }
            set { popUpNewLimitEntered = value; OnPropertyChanged(nameof(PopUpNewLimitEntered)); }
        }

        public bool PopUpIsSetByOperator
        {
            get { return popUpIsSetByOperator; }
            set { popUpIsSetByOperator = value; OnPropertyChanged(nameof(PopUpIsSetByOperator)); }
        }

        /// <summary>
        /// The cells bind SetLimitCommand, which opens the popup for that limit.
        /// </summary>
        private void SetSpendControls()
        {
            var limits = service.GetSpendingLimits() ?? new List<SpendControl>();
            foreach (var spendControl in limits)
            {
                var item = spendControl;
                item.SetLimitCommand = new Command(() => OpenSpendLimitPopup(item));
            }
            SpendControls = limits.ToList();
        }

        private void OpenSpendLimitPopup(SpendControl spendControl)
        {
            var limit = spendControl.BalanceItem;
            selectedSpendControl = spendControl;
            PopUpTitle = spendControl.SpendControlDescription;
            // As ServiceViewModel.SpendControl: "-" without a limit, and no reset line then.
            PopUpExistingLimit = spendControl.FormattedExistingLimit ?? "-";
            PopUpCurrentSpent = Helper.FormatBalance(limit.RemainingValue, limit.UnitSystemCd, limit.CurrencySymbol, limit.CurrencySymbolBefore, false, false, false);
            PopUpResetsOn = spendControl.ResetsOn ?? "";
            PopUpIsSetByOperator = spendControl.IsSetByOperator;
            PopUpNewLimitEntered = "";
            IsPopupVisible = true;
        }

        private void ClosePopups()
        {
            IsPopupVisible = false;
            IsRemoveSpendLimitPopUpVisible = false;
        }

        /// <summary>
        /// Save on the limit popup, or Confirm on the remove-limit popup. An empty amount on a set
        /// limit asks to remove it; an amount that is not a whole number of at least 0 is refused
        /// with "Invalid Amount". A limit set by the operator is never posted.
        /// </summary>
        private void Confirm()
        {
            if (IsRemoveSpendLimitPopUpVisible)
            {
                ClosePopups();
                PostSpendLimit(null);
                return;
            }
            if (selectedSpendControl == null || selectedSpendControl.IsSetByOperator)
            {
                ClosePopups();
                return;
            }

            string entered = PopUpNewLimitEntered?.Trim();
            if (string.IsNullOrEmpty(entered))
            {
                if (selectedSpendControl.IsSet)
                {
                    IsPopupVisible = false;
                    IsRemoveSpendLimitPopUpVisible = true;
                }
                else
                {
                    MessagingCenter.Send(this, "Invalid Amount", AppResources.EnterSpendLimit);
                }
                return;
            }
            if (!long.TryParse(entered, NumberStyles.None, CultureInfo.InvariantCulture, out long newLimit))
            {
                MessagingCenter.Send(this, "Invalid Amount", AppResources.InvalidAmount);
                return;
            }
            ClosePopups();
            PostSpendLimit(newLimit);
        }

        /// <summary>
        /// Posts the limit (null removes it), then reloads the service so the list shows the
        /// server's limits.
        /// </summary>
        private async void PostSpendLimit(long? limit)
        {
            IsBusy = true;
            var request = new PostSpendControl(selectedSpendControl.BalanceItem.BalanceDefinitionId, service.EquipUid, limit);
            try
            {
                int responseCode = await Task.Run(() => BusinessManager.PostSpendControl(request));
                if (responseCode == 0)
                {
                    DependencyService.Get<IDisplayMessage>().ShowToastMessage(AppResources.SpendLimitSuccess, pelrevel.mobile.Message.MessageType.Success);
                    var services = await Task.Run(() => BusinessManager.GetAllServices());
                    service = services?.FirstOrDefault(s => s.EquipUid == service.EquipUid) ?? service;
                    SetSpendControls();
                    App.CurrentApp.PelrevelTabbedPageInstance?.RefreshServicesandOverview();
                }
                else
                {
                    DependencyService.Get<IDisplayMessage>().ShowToastMessage(AppResources.SpendLimitFailure, pelrevel.mobile.Message.MessageType.Error);
                }
            }
            catch (ApiCallFailedException)
            {
                DependencyService.Get<IDisplayMessage>().ShowToastMessage(AppResources.ApiFailure, pelrevel.mobile.Message.MessageType.Error);
            }
            IsBusy = false;
        }

        #endregion

        private string Format(decimal value)
        {
            return Helper.FormatBalance(value, balance.UnitSystemCd, balance.CurrencySymbol, balance.CurrencySymbolBefore);
        }

        private static string FormatDate(long javaMillis)
        {
            return Helper.LocalDateTimeFromJava(javaMillis).ToString("d", DependencyService.Get<IRegionCultureInfo>().GetCurrentCultureInfoBasedOnRegion());
        }
    }

    /// <summary>
    /// One top-up of a balance: what is left of it and when it expires.
    /// </summary>
    public class TopUpValidity
    {
        public string BalanceAmount { get; set; }
        public string BalanceExpiry { get; set; }
    }
}
