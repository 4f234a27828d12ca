using System.Collections.ObjectModel;
using pelrevel.mobile.BusinessLayer;
using pelrevel.mobile.BusinessLayer.Model;
using Pelrevel.Helpers;
using Pelrevel.ResX;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Pelrevel.ViewModels
{
    /// <summary>
    /// Adds a top-up or booster to the customer's own line: the boosters of one balance, or of the
    /// whole service when no balance (or one without boosters) is given.
    /// </summary>
    public class AddBoosterViewModel : BaseAddBoosterViewModel
    {
        public AddBoosterViewModel(INavigation navigation, ServiceItem service, BalanceItem balance)
        {
            navigationRef = navigation;
            _service = service;
            IsLoyaltyVisible = CoreSettings.Current.FuncSwitchLoyaltyPointsOnOff.Equals("On");
            AccountsLoyaltyPoints = service.LoyaltyPointBalanceTotal;
            // BoostUp reads the loyalty total from preferences, as for gifting.
            Preferences.Set(Constants.LoyaltyPointsTotal, AccountsLoyaltyPoints.ToString());
            Credit = service.CreditBalanceTotal ?? 0;
            FormattedCredit = Helper.FormatAmount(Credit, service.CurrencySymbol, service.CurrencySymbolBefore);

            if (balance != null && balance.AvailableBoostUps.Count > 0)
            {
                IsBalanceHeader = true;
                Percentage = balance.Percentage;
                BalanceImage = balance.BalanceImage;
                Text1 = balance.CarouselTopText;
                Text2 = balance.CarouselBottomText;
                BoosterServiceType = service.ServiceType;
                AvailableBoosts = new ObservableCollection<BoostUp>(balance.AvailableBoostUps);
            }
            else
            {
                IsServiceHeader = true;
                Text1 = service.ServiceType;
                Text2 = service.Identifier;
                AvailableBoosts = new ObservableCollection<BoostUp>(service.AllBoostUps);
            }

            AddBoosterListHeight = AvailableBoosts.Count * 94;
            IsBoosterListVisible = true;
            if (service.Prepaid)
            {
                BoosterHeading = AppResources.TopUpProducts;
                ViewTitle = AppResources.AddTopUp;
            }
            else
            {
                BoosterHeading = AppResources.BoosterProducts;
                ViewTitle = AppResources.AddBooster;
                CustomPopUpTitle = AppResources.AmountToBeAdded;
            }
        }

        /// <summary>
        /// AddBoosterToBalance subscribes with this type as the sender.
        /// </summary>
        protected override void SendUnsuccessful(string message, string text)
        {
            MessagingCenter.Send(this, message, text);
        }
    }
}
