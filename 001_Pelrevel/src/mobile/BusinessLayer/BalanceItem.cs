/*
 * Turns one balance from JSON into values a balance carousel can show directly. The constructor
 * stores the raw fields, then chooses a threshold from AccountCd (PREALLOC or POSTALLOC) and
 * BalGroupCd (ALLOW, BALANCE, SPENDLMT or loyalty). It also picks the top text and the label that
 * follows the remaining value. The threshold feeds GetProgessPercent for Percentage, and
 * GetBalanceImage picks the icon. Boost eligibility reads CoreSettings.Current, BusinessManager
 * config and the auth token. All of these must be available before Json.NET builds an instance,
 * because the constructor reads them immediately.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelrevel;
using Pelrevel.Helpers;
using Pelrevel.ResX;
using Xamarin.Forms.Internals;
using Newtonsoft.Json;
using Xamarin.Forms;
using pelrevel.mobile.BusinessLayer.Model;

namespace pelrevel.mobile.BusinessLayer
{
    /// <summary>
    /// Preserve(AllMembers) stops the Xamarin linker from stripping members that only serialization
    /// or data binding reaches.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class BalanceItem : ObservableObject
    {
        public string BalanceDescription { get; set; }
        public decimal InitialValue { get; set; }
        public string FormattedInitialValue { get; set; }
        public decimal RemainingValue { get; set; }
        public string UnitSystemCd { get; set; }
        public string BalGroupCd { get; set; }
        public string AccountCd { get; set; }

        public string CurrencySymbol { get; set; }
        public string CurrencySymbolBefore { get; set; }
        /// <summary>
        /// The constructor sorts this list ascending by SortOrder, so consumers get boost-ups in
        /// display order.
        /// </summary>
        public List<BoostUp> AvailableBoostUps { get; set; }        
        public List<BalanceInstance> BalanceInstances { get; set; }
        public string LogoRef { get; set; }
        public long? UsageFromDate { get; set; }
        public long UsageFromDateOffset { get; set; }
        /// <summary>
        /// The constructor falls back to BalanceDescription when no unique id is supplied.
        /// </summary>
        public string UniqueId { get; set; }
        public bool DescriptionContainsInitialValue { get; set; }
        public ServiceItem ParentServiceItem { get; set; }
        public int Percentage { get; set; }
        public string BalanceImage { get; set; }
        public bool Boostable { get; set; }

        public string CarouselTopText { get; set; }
        public string CarouselBottomText { get; set; }
        public string CarouselBottomTextWithDetail { get; set; }
        /// <summary>
        /// This is used as the threshold for POSTALLOC BALANCE, SPENDLMT and loyalty balances.
        /// </summary>
        public long? ThresholdLimit { get; set; }
        /// <summary>
        /// This is assigned only when usageFromDate has a value; otherwise it keeps
        /// default(DateTime).
        /// </summary>
        public DateTime StartDate { get; set; }
        public bool IsWrappingEnabled { get; set; }
        public bool IsSetByOperator { get; set; }


        public int BalanceDefinitionId { get; set; }
        public List<int> BalanceLogicalIds { get; set; }

        public bool IsHeaderSpendControl { get; set; }

        public bool ShowSpendControlIcon { get; set; }

        public const string Postalloc = "POSTALLOC";

        public const string Prealloc = "PREALLOC";

        /// <summary>
        /// These are unit multiples for formatting. Gb is computed in int arithmetic as
        /// 1,073,741,824, which still fits below int.MaxValue before conversion to decimal.
        /// </summary>
        public static readonly decimal SecsInMin = 60;
        public static readonly decimal Kb = 1024;
        public static readonly decimal Mb = 1024 * 1024;
        public static readonly decimal Gb = 1024 * 1024 * 1024;

        public Rectangle SpendControlIconPosition { get; set; }

        public Rectangle BalanceTransferIconPosition { get; set; }
        public bool BalanceTransferable { get; set; }

        private bool boostIconVisibility;
        /// <summary>
        /// Unlike the other properties, this raises PropertyChanged, so a bound view sees any later
        /// reassignment.
        /// </summary>
        public bool BoostIconVisibility
        {
            get
            {
                return boostIconVisibility;
            }
            set
            {
                boostIconVisibility = value;
                OnPropertyChanged(nameof(BoostIconVisibility));
            }
        }

        /// <summary>
        /// Json.NET builds instances through this constructor, matching parameter names to JSON
        /// property names.
        /// </summary>
        [JsonConstructor]
        public BalanceItem(string balanceDescription, decimal initialValue, decimal remainingValue, 
            string unitSystemCd, string balGroupCd, string accountCd,
            string currencySymbol, string currencySymbolBefore, List<BoostUp> availableBoostUps,
            List<BalanceInstance> balanceInstances, string logoRef, 
            long? usageFromDate, long usageFromDateOffset, long? recurDate, long recurDateUtcOffset, 
            long? thresholdLimit, string uniqueId, bool unlimited,
            bool descriptionContainsInitialValue, int balanceDefinitionId, List<int> balanceLogicalIds, 
            bool headerSpendControl, bool setByOperator, bool balanceTransferable)
        {
            // This is true only when the setting is exactly "Y"; the comparison is case-sensitive.
            IsWrappingEnabled = Pelrevel.CoreSettings.Current.WrapBalanceDescriptionsYN.Equals("Y");
            BalanceDescription = balanceDescription;
            InitialValue = initialValue;
            RemainingValue = remainingValue;
            UnitSystemCd = unitSystemCd;
            BalGroupCd = balGroupCd;
            AccountCd = accountCd;
            
            CurrencySymbol = currencySymbol;
            CurrencySymbolBefore = currencySymbolBefore;
            AvailableBoostUps = availableBoostUps.OrderBy(b => b.SortOrder).ToList();
            BalanceInstances = balanceInstances;
            BalanceLogicalIds = balanceLogicalIds;
            LogoRef = logoRef;
            UsageFromDate = usageFromDate;
            UsageFromDateOffset = usageFromDateOffset;
            if (usageFromDate.HasValue)
            {
                // The raw usage start and its offset are summed before conversion, the same way
                // BillItem treats its dates.
                StartDate = Helper.DateTimeFromJava(usageFromDate.Value + usageFromDateOffset);
            }
            ThresholdLimit = thresholdLimit;
            UniqueId = uniqueId ?? balanceDescription;
            DescriptionContainsInitialValue = descriptionContainsInitialValue;

            // The threshold stays 0 when no branch below matches, which sends GetProgessPercent
            // into its zero branch.
            decimal threshold = 0;

            // Instances are ordered by FromDt, so index 0 is the earliest-starting instance.
            var orderedBalInsts = balanceInstances != null ? balanceInstances.OrderBy(balance => balance.FromDt).ToList() : null;

            // This label follows the remaining value in the bottom texts. It stays empty for
            // loyalty and unmatched groups, leaving only a trailing space after the value.
            var valueForBar = "";

            // Prepaid allowance has three cases: no instances, every instance expired, or a mix.
            if (Prealloc.Equals(AccountCd) && "ALLOW".Equals(BalGroupCd))
            {
                // With no instances, the threshold is the item's own initial value. The top text
                // is prefixed with that value (without precision) unless the description already
                // contains it.
                if (balanceInstances == null || balanceInstances.Count == 0)
                {
                    threshold = initialValue;
                    CarouselTopText = DescriptionContainsInitialValue ? BalanceDescription : (Helper.FormatBalance(threshold, UnitSystemCd, CurrencySymbol,
                 CurrencySymbolBefore, hidePrecision: true) + " " + BalanceDescription);
                }
                else if (balanceInstances.All(balanceInstance => balanceInstance.ExpireFlag))
                {
                    // Take A (InitialValue 500, Value 0, earliest) and B (InitialValue 1000, Value
                    // 200). The threshold is 1000, summing only instances still holding value. If
                    // B's Value were also 0, it would be 500, the earliest instance's
                    // InitialValue.
                    threshold = balanceInstances.Sum(balanceInstance => balanceInstance.Value) == 0M ?
                        orderedBalInsts[0].InitialValue : 
                        balanceInstances.Where(balanceInstance => balanceInstance.Value > 0M).Sum(balanceInstance => balanceInstance.InitialValue);
                    CarouselTopText = BalanceDescription;
                }
                else
                {
                    // The window spans the earliest FromDt and the latest ToDt across all
                    // instances, expired or not.
                    var minFrom = balanceInstances.Min(balanceInstance => balanceInstance.FromDt);
                    var maxTo = balanceInstances.Max(balanceInstance => balanceInstance.ToDt);

                    var balanceInstancesThatAreNotExpired = balanceInstances
                        .Where(balanceInstance => !balanceInstance.ExpireFlag)
                        .Sum(balanceInstance => balanceInstance.InitialValue);

                    var balanceInstancesThatAreExpired = balanceInstances
                        .Where(balanceInstance => balanceInstance.ExpireFlag)
                        .Where(balanceInstance => balanceInstance.Value > 0M
                            || (balanceInstance.FromDt >= minFrom
                                && balanceInstance.ToDt <= maxTo)) 
                            .Sum(balanceInstance => balanceInstance.InitialValue);

                    // For example, 1000 from unexpired instances plus 500 from qualifying expired
                    // ones gives a threshold of 1500.
                    threshold = balanceInstancesThatAreNotExpired + balanceInstancesThatAreExpired;
                    CarouselTopText = DescriptionContainsInitialValue ? BalanceDescription : (Helper.FormatBalance(threshold, UnitSystemCd, CurrencySymbol,
                 CurrencySymbolBefore, hidePrecision: true) + " " + BalanceDescription);
                }

                valueForBar = AppResources.Left;
            }
            else if (Prealloc.Equals(AccountCd) && "BALANCE".Equals(BalGroupCd))
            {
                // Prepaid balance measures against the earliest instance's InitialValue, falling
                // back to the item's initialValue.
                if (orderedBalInsts != null && orderedBalInsts.Count > 0)
                {
                    threshold = orderedBalInsts[0].InitialValue;
                } else
                {
                    threshold = initialValue;
                }

                CarouselTopText = BalanceDescription;
                valueForBar = AppResources.Left;
            }
            else if (Postalloc.Equals(AccountCd) && "ALLOW".Equals(BalGroupCd))
            {
                // With a zero threshold and a POSTALLOC account, GetProgessPercent always returns
                // 0 here.
                threshold = 0M;
                CarouselTopText = BalanceDescription;
                valueForBar = AppResources.Used;
            }
            else if (Postalloc.Equals(AccountCd) && "BALANCE".Equals(BalGroupCd))
            {
                threshold = thresholdLimit==null ? 0M : thresholdLimit.Value;
                CarouselTopText = BalanceDescription;
                valueForBar = AppResources.Spent;
            }
            else if ("SPENDLMT".Equals(BalGroupCd))
            {
                CarouselTopText = BalanceDescription;
                valueForBar = AppResources.Spent;
                IsHeaderSpendControl = headerSpendControl;
                IsSetByOperator = setByOperator;
                if (thresholdLimit != null)
                {
                    threshold = thresholdLimit.Value;
                }
            }
            else if (Constants.Loyalty.ToLower().Equals(BalGroupCd.ToLower()))
            {
                CarouselTopText = BalanceDescription;
                if (thresholdLimit != null)
                {
                    threshold = thresholdLimit.Value;
                }
            }

            // This must run after AccountCd and RemainingValue are assigned, because the
            // percentage reads both.
            Percentage = GetProgessPercent(threshold);
            // This can fill a null CurrencySymbol from personal details. Because it runs before
            // the bottom texts are formatted, those texts use the filled-in symbol.
            BalanceImage = GetBalanceImage();
            // All four conditions must hold. Any boost-ups must exist, the boost feature switch
            // must be exactly "On", the token must not be service-access-only, and the group must
            // not be loyalty.
            Boostable = 
                AvailableBoostUps.Count > 0
                && CoreSettings.Current.FuncSwitchBoostsOnOff.Equals("On")
                && !BusinessManager.GetAuth().Token.ServiceAccessOnly
                && BalGroupCd.ToLower() != Constants.Loyalty.ToLower();
            // Unlimited balances get empty bottom texts. Otherwise the text is the formatted
            // remaining value, a space and the label, for example "2 GB Left" for a prepaid
            // allowance.
            CarouselBottomText = unlimited ? "" : Helper.FormatBalance(RemainingValue, UnitSystemCd, CurrencySymbol, CurrencySymbolBefore) + " " + valueForBar;
            // This is the same as the line above, except for the extra true argument passed to
            // Helper.FormatBalance.
            CarouselBottomTextWithDetail = unlimited ? "" : Helper.FormatBalance(RemainingValue, UnitSystemCd, CurrencySymbol, CurrencySymbolBefore, true) + " " + valueForBar;
            FormattedInitialValue = Helper.FormatBalance(InitialValue, UnitSystemCd, CurrencySymbol, CurrencySymbolBefore, true);
            BalanceDefinitionId = balanceDefinitionId;
            // Loyalty balances are never transferable, whatever the JSON says.
            BalanceTransferable = BalGroupCd.ToLower() != Constants.Loyalty.ToLower() ? balanceTransferable : false;
            // Called without a service item, so the credit-payment path in
            // AddBoosterButtonVisibility cannot apply here.
            BoostIconVisibility = AddBoosterButtonVisibility();
        }

        /// <summary>
        /// Money balances are boostable only with gateway or CRM card payment. Non-money loyalty
        /// balances never are. Other non-money balances also qualify through credit payment, if a
        /// service item with a positive CreditBalanceTotal is passed. A money balance with neither
        /// gateway nor card payment falls through every check and returns false.
        /// </summary>
        public bool AddBoosterButtonVisibility(ServiceItem serviceItem = null)
        {
            Config config = BusinessManager.GetConfig();

            if (UnitSystemCd.ToLower() == Constants.Money.ToLower())
            {
                if (config.GatewayPayment || config.CrmCardPayment)
                {
                    return true;
                }
            }

            if (UnitSystemCd.ToLower() != Constants.Money.ToLower() && BalGroupCd.ToLower() == Constants.Loyalty.ToLower())
            {
                return false;
            }

            if (UnitSystemCd.ToLower() != Constants.Money.ToLower())
            {
                if (config.GatewayPayment || config.CrmCardPayment ||
                    ((config.CreditPayment && serviceItem != null) && serviceItem.CreditBalanceTotal > 0))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The fill is RemainingValue / upperLimit * 100, truncated toward zero by the int cast.
        /// For example, remaining 250 of 1000 gives 25, or 75 when the PREALLOC fill is inverted.
        /// </summary>
        private int GetProgessPercent(decimal upperLimit)
        {
            // Besides picking the display, this branch keeps the division below from ever running
            // with a zero divisor.
            if(upperLimit == 0M)
            {
                //with no upper limit, show it full only for inverted prealloc fill with nothing remaining
                if (AccountCd.Equals(Prealloc) && CoreSettings.Current.InvertPreallocFillYN.Equals("Y")
                    && RemainingValue == 0M)
                {
                    return 100;
                }
                return 0;
            }

            //invert pie chart fill if it's a prealloc account and the client config has the below option set to 'Y'
            return !(AccountCd.Equals(Prealloc)
                    && CoreSettings.Current.InvertPreallocFillYN.Equals("Y"))
                ? (int)((RemainingValue / upperLimit) * 100)
                : 100 - (int)((RemainingValue / upperLimit) * 100);
        }

        /// <summary>
        /// LogoRef always wins. Otherwise the unit system picks a bundled image, and unknown units
        /// get an empty string.
        /// </summary>
        private string GetBalanceImage()
        {
            if(LogoRef!=null)
            {
                return LogoRef;
            }

            switch (UnitSystemCd)
            {
                case Constants.Time:
                    return "call.png";
                case Constants.DataVolume:
                    return "data.png";
                case Constants.Quantity:
                    // This comparison with the loyalty constant is case-sensitive, unlike the
                    // lower-cased comparisons in the constructor.
                    if (!BalGroupCd.Equals(Constants.Loyalty)) return "sms.png";
                    return "loyalty.png";
                case Constants.Money:
                    // The symbol falls back to the one in personal details; note this writes the
                    // CurrencySymbol property, not just a local value.
                    if(CurrencySymbol == null)
                    {
                        CurrencySymbol = BusinessManager.GetPersonalDetails().CurrencySymbol;
                    }

                    switch (CurrencySymbol)
                    {
                        case "£":
                            return "pound.png";
                        case "$":
                            return "dollar.png";
                        case "€":
                            return "euro.png";
                        default:
                            return "currency_default.png";

                    }
            }
            return "";
        }

    }
}
