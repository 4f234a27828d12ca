/*
 * Looks up another service by the access number the user enters, and lists the boosts or top-ups
 * available for that service. It also shows the donor service's credit and loyalty points.
 * ValidateAccessNoCommand runs GetGiftTopUps on a background thread, which stores the result in
 * _gifteeService and refills AvailableBoosts and the headings. ShowContactCommand fills
 * GifteeAccessNo with the digits of a contact picked from the device. Most of the bound state is
 * inherited from BaseAddBoosterViewModel.
 */
using pelrevel.mobile;
using pelrevel.mobile.BusinessLayer;
using pelrevel.mobile.BusinessLayer.Model;
using Pelrevel.Helpers;
using Pelrevel.ResX;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Pelrevel.ViewModels
{
    public class AddGiftingViewModel : BaseAddBoosterViewModel
    {
        string gifteeAccessNo = string.Empty;
        bool _isBoosterContentVisible;

        public bool IsBoosterContentVisible
        {
            get
            {
                return _isBoosterContentVisible;
            }
            set
            {
                _isBoosterContentVisible = value;
                OnPropertyChanged("IsBoosterContentVisible");
            }
        }
        public string GifteeAccessNo
        {
            get { return gifteeAccessNo; }
            set
            {
                gifteeAccessNo = value;
                OnPropertyChanged("GifteeAccessNo");
            }
        }



        /// <summary>
        /// A new Command is built on every get. Task.Run is not awaited, so the lookup runs off the
        /// main thread, which is why the messages inside it are marshalled with
        /// Device.BeginInvokeOnMainThread.
        /// </summary>
        public ICommand ValidateAccessNoCommand
        {
            get
            {
                return new Command(() =>
                {
                    Task.Run(() => GetGiftTopUps(GifteeAccessNo));
                });
            }
        }

        public Command ShowContactCommand
        {
            get
            {
                return new Command(() =>
                {
                    FetchMobileContact();
                });
            }
        }

        OverviewViewModel overviewViewModel;

        /// <summary>
        /// The prepaid flag is copied from the overview model. The donor's loyalty points are
        /// stored as a string in Preferences, and a null credit balance is treated as 0 before it
        /// is formatted.
        /// </summary>
        public AddGiftingViewModel(INavigation navigation, OverviewViewModel overviewviewModel, ServiceItem donorService)
        {
            AccessNoValidationText = AppResources.AddGiftingHeaderMessage;
            IsLoyaltyVisible = CoreSettings.Current.FuncSwitchLoyaltyPointsOnOff.Equals("On");
            navigationRef = navigation;
            overviewViewModel = overviewviewModel;
            _donorService = donorService;
            IsSupportGifting = true;
            isAccountPrepaid = overviewViewModel._isAccountPrepaid;
            AccountsLoyaltyPoints = donorService.LoyaltyPointBalanceTotal;

            Preferences.Set(Constants.LoyaltyPointsTotal, AccountsLoyaltyPoints.ToString());
            Credit = _donorService.CreditBalanceTotal ?? 0;
            FormattedCredit = Helper.FormatAmount(Credit, donorService.CurrencySymbol, donorService.CurrencySymbolBefore);
            if (FormattedCredit == null)
            {
                FormattedCredit = Helper.FormatAmount(Credit, donorService.CurrencySymbol, donorService.CurrencySymbolBefore);
            }
        }

        void GetGiftTopUps(string gifteeAccessNo)
        {
            // An empty number shows an alert and returns before IsBusy is set, so the list and the
            // headings keep their previous values.
            if (string.IsNullOrEmpty(gifteeAccessNo))
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    DependencyService.Get<IDisplayMessage>().ShowAlertMessage(AppResources.ValidMobileNoErrorMsg, pelrevel.mobile.Message.MessageType.Error.ToString());
                });
                return;
            }
            IsBusy = true;
            _gifteeService = null;
            try
            {
                _gifteeService = BusinessManager.GetGiftService(gifteeAccessNo);
            }
            #region Error Messages
            catch (ApiCallFailedException ex)
            {
                // Bad-request result codes 478 and 479 each get their own toast. Other codes, and
                // failures that are not bad requests, show nothing to the user. Every
                // ApiCallFailedException is reported through Crashes.TrackError.
                if (LoginManager.isBadRequest(ex))
                {
                    int resultCode = LoginManager.contentToInt(ex.HttpMessage); //Mostly "Resultcode":"478" or "479". 
                    if (resultCode == 478)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            DependencyService.Get<IDisplayMessage>().ShowToastMessage(AppResources.GiftSimilarAccessNoError, pelrevel.mobile.Message.MessageType.Error);
                        });
                    }
                    else if (resultCode == 479)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            DependencyService.Get<IDisplayMessage>().ShowToastMessage(AppResources.GiftInvalidAccessNo, pelrevel.mobile.Message.MessageType.Error);
                        });
                    }
                }
                var properties = new Dictionary<string, string>
                        {
                            {"Type", "ApiCallFailedException"},
                            {"Reason", "Could not fetch services data from API for services page."}

                        };
                Crashes.TrackError(ex, properties);
            }
            #endregion
            // IsBusy is cleared once the lookup has finished, whatever its result.
            IsBusy = false;
            // _gifteeService is cleared before each lookup and the list after it, so only the
            // service from this lookup and its boosts can be listed here.
            AvailableBoosts.Clear();
            // The list is rebuilt only when the service and its AllBoostUps are present. Otherwise
            // it stays empty and the visibility flags keep their earlier values. For example,
            // three boosts give a list height of 3 × 94 = 282.
            if (_gifteeService != null && _gifteeService.AllBoostUps != null)
            {
                foreach (var boostup in _gifteeService.AllBoostUps)
                {
                    AvailableBoosts.Add(boostup);
                }

                //Calculate the height for the list view of addons based on the count
                AddBoosterListHeight = AvailableBoosts.Count * 94;
                IsBoosterListVisible = true;
                IsBoosterContentVisible = true;

                // A prepaid giftee gets top-up wording. Otherwise booster wording is used, and
                // only in that case is the popup title set.
                if (_gifteeService.Prepaid)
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
        }

        /// <summary>
        /// async void, so every failure must be caught here. A cancelled pick returns null and
        /// leaves the number unchanged. A contact with no phones makes Phones[0] throw, which is
        /// logged. The first phone's string form is reduced to its digits, so "+44 (0) 123" becomes
        /// "440123".
        /// </summary>
        private async void FetchMobileContact()
        {
            try
            {
                var contact = await Contacts.PickContactAsync();
                if (contact != null)
                {
                    var phone = contact.Phones[0];
                    GifteeAccessNo = String.Join("", phone.ToString().Where(Char.IsDigit));
                }
            }
            catch (Exception ex)
            {
                Helper.Logger.Info("AddGifting-FetchMobileContact", ex.Message);
            }
        }
    }
}
