/*
 * Represents a purchasable boost-up product, built by Json.NET and bound to the UI through
 * property-change notifications. Its charge text comes from the personal details returned by
 * BusinessManager. Whenever LoyaltyPointCharge or IsLoyaltySelected changes, setLoy recomputes the
 * loyalty flags and IsEnable by comparing the point charge with a total stored in
 * Xamarin.Essentials Preferences. Equality and hashing use only ProductName, TariffCode and
 * TariffSx, which lets the HashSets in ServiceItem and GiftService drop duplicates.
 */
using Pelrevel.Helpers;
using pelrevel.mobile.BusinessLayer.Contracts;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms.Internals;

namespace pelrevel.mobile.BusinessLayer.Model
{
    [Preserve(AllMembers = true)]
    public class BoostUp : BusinessEntityBase
    {
        /// <summary>
        /// Backing fields for the properties that raise change notifications; the plain
        /// auto-properties below raise none.
        /// </summary>
        private int? loyaltyPointCharge;
        private string formatedLoyaltyPointCharge;
        private bool isLoyaltyPointNotAvailable = false;
        private bool isInsufficientLoyalty = false;
        private string formattedCharge;
        private bool isLoyaltySelected;
        public string PrepaidYn { get; set; }
        public string ProductName { get; set; }
        public decimal Charge { get; set; }
        public string ProductDescription { get; set; }
        public string TariffCode { get; set; }
        public string BalUnitSysCd { get; set; }
        public string TariffSx { get; set; }
        public string TariffVersion { get; set; }
        public int SortOrder { get; set; }
        public bool IsBalanceUnitTypeMoney { get; set; }

        /// <summary>
        /// Assigning LoyaltyPointCharge runs setLoy while IsLoyaltySelected is still false, so a
        /// new item starts enabled with both loyalty flags false.
        /// </summary>
        [JsonConstructor]
        public BoostUp(string prepaidYn,
            string productName,
            decimal charge,
            string productDescription,
            string tariffCode,
            string balUnitSysCd,
            string tariffSx,
            string tariffVersion,
            int sortOrder,
            bool balanceUnitTypeMoney,
            int? loyaltyPointCharge,
            string formatedLoyaltyPointCharge)
        {
            this.PrepaidYn = prepaidYn;
            this.ProductName = productName;
            this.Charge = charge;
            this.ProductDescription = productDescription;
            this.TariffCode = tariffCode;
            this.BalUnitSysCd = balUnitSysCd;
            this.TariffSx = tariffSx;
            this.TariffVersion = tariffVersion;
            this.SortOrder = sortOrder;
            this.IsBalanceUnitTypeMoney = balanceUnitTypeMoney;
            this.LoyaltyPointCharge = loyaltyPointCharge;
            this.FormattedCharge = BusinessManager.GetPersonalDetails().GetFormattedBoostUpCharge(this.Charge);
            // A charge of 250 gives "250 " followed by the localized Points word; no point charge
            // gives an empty string.
            this.FormatedLoyaltyPointCharge = loyaltyPointCharge.HasValue ? loyaltyPointCharge.ToString() + " " + Pelrevel.ResX.AppResources.Points : ""; 
        }

        public int? LoyaltyPointCharge
        {
            get { return loyaltyPointCharge; }
            set
            {
                loyaltyPointCharge = value;
                setLoy();
                OnPropertyChanged("LoyaltyPointCharge");
            }
        }

        public string FormatedLoyaltyPointCharge
        {
            get { return formatedLoyaltyPointCharge; }
            set
            {
                formatedLoyaltyPointCharge = value;
                OnPropertyChanged("FormatedLoyaltyPointCharge");
            }
        }

        private bool isEnable = true;
        public bool IsEnable
        {
            get { return isEnable; }
            set
            {
                isEnable = value;
                OnPropertyChanged("IsEnable");
            }
        }

        /// <summary>
        /// Setting this to true also disables the item; setting it to false leaves IsEnable
        /// unchanged.
        /// </summary>
        public bool IsLoyaltyPointNotAvailable
        {
            get { return isLoyaltyPointNotAvailable; }
            set
            {
                isLoyaltyPointNotAvailable = value;
                if (value == true)
                {
                    IsEnable = false;
                }
                OnPropertyChanged("IsLoyaltyPointNotAvailable");
            }
        }

        public bool IsInsufficientLoyalty
        {
            get { return isInsufficientLoyalty; }
            set
            {
                isInsufficientLoyalty = value;
                OnPropertyChanged("IsInsufficientLoyalty");
            }
        }

        /// <summary>
        /// Recomputes IsEnable and the loyalty flags from the point charge, the selection and the
        /// point total saved in Preferences. With a point charge, a selected item whose stored
        /// total is below the charge is disabled and marked insufficient, e.g. stored "100" against
        /// a charge of 150. If loyalty is not selected or no total is stored, the item is enabled
        /// and not marked. A non-numeric stored total makes Convert.ToInt32 throw.
        /// </summary>
        public void setLoy()
        {
            if (loyaltyPointCharge.HasValue)
            {
                string storedln = Preferences.Get(Constants.LoyaltyPointsTotal, null);
                if (storedln != null && IsLoyaltySelected)
                {
                    if ((Convert.ToInt32(storedln)) < loyaltyPointCharge)
                    {
                        IsEnable = false;
                        IsInsufficientLoyalty = true;
                    }
                }
                else
                {
                    IsEnable = true;
                    IsInsufficientLoyalty = false;
                }
                IsLoyaltyPointNotAvailable = false;
            }
            else
            {
                // With no point charge, selecting loyalty marks the product unavailable and
                // disables it, and deselecting re-enables it.
                if (IsLoyaltySelected == true)
                {
                    IsLoyaltyPointNotAvailable = true;
                    IsEnable = false;
                }
                else
                {
                    IsLoyaltyPointNotAvailable = false;
                    IsEnable = true;
                }
            }           
        }

        public string FormattedCharge
        {
            get { return formattedCharge; }
            set
            {
                formattedCharge = value;
                OnPropertyChanged("FormattedCharge");
            }
        }

        /// <summary>
        /// Raises the notification, recomputes the loyalty flags, then reformats the charge through
        /// the personal details.
        /// </summary>
        public bool IsLoyaltySelected
        {
            get { return isLoyaltySelected; }
            set
            {
                isLoyaltySelected = value;
                OnPropertyChanged("IsLoyaltySelected");
                setLoy();
                FormattedCharge = BusinessManager.GetPersonalDetails().GetFormattedBoostUpCharge(Charge);
            }
        }

        /// <summary>
        /// Two boost ups are equal when ProductName, TariffCode and TariffSx match; charge, sort
        /// order and loyalty state are ignored.
        /// </summary>
        public override bool Equals(object obj)
        {
            var bup = obj as BoostUp;
            return bup != null && ProductName == bup.ProductName && TariffCode == bup.TariffCode && TariffSx == bup.TariffSx;
        }

        /// <summary>
        /// Hashes the same three fields as Equals, so equal items land in the same bucket, and null
        /// strings hash to 0. Changing those fields while an item sits in a HashSet would hide it
        /// from lookups.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = 1890447966;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(ProductName);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(TariffCode);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(TariffSx);
            return hashCode;
        }
    }

}
