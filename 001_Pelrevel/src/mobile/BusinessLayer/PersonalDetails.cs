/*
 * Holds the account holder's profile and balance, with the helpers that format them for display.
 * CurrentBalance is rounded on every assignment, and GetOutstandingAmount decides whether a
 * balance is shown at all. BillCategory, BillItem and BalanceItem read the currency symbol fields
 * from here.
 */
using System;
using pelrevel.mobile.BusinessLayer.Contracts;
using Newtonsoft.Json;
using SQLiteNetExtensions.Attributes;
using Pelrevel.Helpers;
using Pelrevel;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace pelrevel.mobile.BusinessLayer
{
    [Preserve(AllMembers = true)]
    public class PersonalDetails : BusinessEntityBase
    {
        public string Name1 { get; set; }
        public string Name2 { get; set; }
        public bool PrimaryContactFlag { get; set; }
        private decimal _currentBalance;
        public decimal CurrentBalance
        {
            get => _currentBalance;
            // Rounds to two places with midpoints away from zero: 10.125 becomes 10.13 and -10.125
            // becomes -10.13.
            set => _currentBalance = decimal.Round(value, 2, MidpointRounding.AwayFromZero);
        }
        public string CurrencySymbol { get; set; }
        public string CurrencySymbolBefore { get; set; }
        /*
             * Prepay indicates whether the account consists of only prepaid services.
             */
        public bool Prepay { get; set; }

        public string Username { get; }

        public string BillMediaCd { get; set; }

        public string BillingAddress { get; set; }

        public string BillingEmailAddress { get; set; }

        public string PhoneNumber1 { get; set; }

        public string PhoneNumber2 { get; set; }

        public bool MarketingConsent { get; set; }

        public string CreationSourceCd { get; set; }


        public string GetName()
        {
            // Name2 comes first, so Name1 "Smith" and Name2 "Ann" give "Ann Smith".
            return Name2 + " " + Name1;
        }

        public string GetOutstandingAmount()
        {
            // A positive balance is always shown. A non-zero negative balance is shown only when
            // ShowCreditAccountBalanceYN is "Y". Otherwise, and always for zero, the result is an
            // empty string.
            if(this.CurrentBalance > 0M || (CoreSettings.Current.ShowCreditAccountBalanceYN.Equals("Y") && this.CurrentBalance != 0))
            {
                return Helper.FormatAmount(CurrentBalance, CurrencySymbol, CurrencySymbolBefore);
            }
            return "";
        }

        public decimal GetOutstandingValue()
        {
            // Returns the already rounded CurrentBalance as a number rather than formatted text.
            return Convert.ToDecimal(CurrentBalance, (DependencyService.Get<IRegionCultureInfo>().GetCurrentCultureInfoBasedOnRegion().NumberFormat));
        }

        public string GetFormattedBoostUpCharge(decimal charge)
        {
            // Uses the same 100M argument that BillItem passes for its short bill balance.
            return Helper.FormatAmount(charge, CurrencySymbol, CurrencySymbolBefore, 100M);
        }

    }
}
