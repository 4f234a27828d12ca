/*
 * Models the data behind the services page and decides when cached data may be fetched again.
 * ServiceItem is built by Json.NET through its annotated constructor. That constructor derives
 * display strings and the recurring-prepaid state, and it turns the raw balance groups into
 * deduplicated balance, spend-limit and boost-up collections. The two wrapper classes store lists
 * of these items as SQLite text blobs. RefreshManager reads refresh windows for each data type
 * from the stored Config, fetching the config if none is stored, and compares them with
 * LastRefresh records kept in the database. Timestamps move only when callers save them through
 * SetLastRefreshDateTime, apart from the provisioning reset inside RefreshAllowed. TableRow is a
 * plain label/value pair.
 */
using Pelrevel;
using Pelrevel.BusinessLayer.Model;
using Pelrevel.Helpers;
using pelrevel.mobile.BusinessLayer.Model;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using SkiaSharp;
using SqliteAsync.Services;
using SQLiteNetExtensions.Attributes;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Essentials;
using Pelrevel.ResX;
using Pelrevel.ViewModels;

namespace pelrevel.mobile.BusinessLayer
{
    using Contracts;
    /////// SERVICES PAGE ///////
    [Preserve(AllMembers = true)]
    public class ServiceItem : BusinessEntityBase
    {
        /// <summary>
        /// Lightweight constructor that sets only the access number, type and prepaid flag.
        /// Balances, BalanceGroupNames and the formatted fields stay null, while GetUniqueBalances
        /// and GetSpendingLimits return the empty lists from their field initializers.
        /// </summary>
        public ServiceItem(string accessNo, string serviceType, bool prepaid)
        {
            this.AccessNo = accessNo;
            this.ServiceType = serviceType;
            this.Prepaid = prepaid;
        }

        /// <summary>
        /// Json.NET builds service items through this constructor, matching parameters to JSON keys
        /// by name. Every derived field below is computed once here and is not kept in step if the
        /// source properties change later.
        /// </summary>
        [JsonConstructor]
        public ServiceItem(string serviceType,
            string accessNo,
            decimal? creditBalanceTotal,
            decimal? tariffCharge,
            int tariffPeriod,
            string currencySymbol,
            string currencySymbolBefore,
            List<BalanceHolder> balances,
            List<BoostUp> serviceBoostUps,
            long equipUid,
            int? packageEquipUid,
            decimal? packageCharge,
            string packageTariffDescription,
            string identifier,
            string id,
            bool frozen,
            bool expired,
            decimal? recurCharge,
            bool recurEnabled,
            string recurDate,
            bool prepaid,
            bool bandwidthQuotaEnabled,
            int bandwidth,
            string bandwidthUnit,
            long quota,
            string quotaUnit,
            bool unlimited,
            decimal loyaltyPointBalanceTotal)
        {
            this.ServiceType = serviceType;
            this.AccessNo = accessNo;
            this.CreditBalanceTotal = creditBalanceTotal;
            this.TariffCharge = tariffCharge;
            // A period of 0 or 1 shows the singular month text. Any other value shows the number
            // and the plural, e.g. 3 gives "3 " followed by AppResources.Months. The raw
            // TariffPeriod property is not set here.
            this.TariffPeriodAsString = tariffPeriod == 1 || tariffPeriod == 0 ? AppResources.Month : tariffPeriod.ToString() + " " + AppResources.Months;
            this.CurrencySymbol = currencySymbol;
            this.CurrencySymbolBefore = currencySymbolBefore;
            this.Balances = balances;
            this.Prepaid = prepaid;
            this.ServiceBoostUps = serviceBoostUps;
            // A missing tariff charge is formatted as zero rather than left blank.
            this.FormattedTariffCharge = Helper.FormatAmount(this.TariffCharge ?? (decimal)0, this.CurrencySymbol, this.CurrencySymbolBefore, null);
            this._uniqueBalances = new List<BalanceItem>();
            this.BalanceGroupNames = new List<string>();
            this.BalancesOfTypeX = new Dictionary<string, List<BalanceItem>>();
            Identifier = identifier;
            this.ServiceUid = id;
            this.BandwidthQuotaEnabled = bandwidthQuotaEnabled;
            this.Bandwidth = bandwidth;
            this.BandwidthUnit = bandwidthUnit;
            this.Quota = quota;
            this.QuotaUnit = quotaUnit;
            this.IsUnlimited = unlimited;
            // Recurring handling needs all three: a prepaid service, a recurring charge that is
            // present, and the feature switch equal to the exact, case-sensitive string "On".
            this.RecurringPrepaid = prepaid && recurCharge != null && CoreSettings.Current.FuncSwitchRecurringPrepaidPlansOnOff.Equals("On");
            this.RecurCharge = recurCharge;
            this.RecurDate = recurDate;
            this.LoyaltyPointBalanceTotal = loyaltyPointBalanceTotal;

            if (this.RecurringPrepaid)
            {
                // This holds the raw decimal charge rather than text; a null charge becomes 0.
                this.FormattedRecurCharge = recurCharge.GetValueOrDefault();
                this.RecurEnabled = recurEnabled;
                if (recurDate != null)
                {
                    // Only the first whitespace-separated token is parsed, so any time part is
                    // ignored. The token must match yyyy-MM-dd exactly or ParseExact throws
                    // FormatException. The result is the day number followed by the current
                    // culture's abbreviated month name.
                    DateTime res = DateTime.ParseExact(recurDate.Split()[0], "yyyy-MM-dd", null);
                    var mo = CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedMonthName(res.Month);
                    this.FormattedRecurDate = res.Day + " " + mo;
                }
                else
                {
                    // With no recurring date, a literal placeholder string is shown instead.
                    this.FormattedRecurDate = "{DD-MMMM}";
                }
                // Expiry wins over the renewal flag: an expired service gives InactiveNonRenewing,
                // and otherwise recurEnabled chooses Active or ActiveNonRenewing. For services
                // that are not recurring prepaid, Activity keeps the enum default, Active.
                if (expired)
                {
                    this.Activity = ActivityType.InactiveNonRenewing;
                }
                else
                {
                    this.Activity = recurEnabled ? ActivityType.Active : ActivityType.ActiveNonRenewing;
                }
            }

            // FormattedPackageCharge stays null and PackageEquipUid stays 0 when the package
            // values are absent.
            if (packageCharge != null)
            {
                this.FormattedPackageCharge = Helper.FormatAmount((decimal)packageCharge, this.CurrencySymbol, this.CurrencySymbolBefore, null);
            }

            if (packageEquipUid != null)
            {
                this.PackageEquipUid = (int)packageEquipUid;
            }

            this.PackageTariffDescription = packageTariffDescription;

            //UNIQUE SET FOR BALANCES TO REMOVE DUPLICATES (EXPENSIVE BOOST UP: HOTLINE DATA & EMPLOYEE DISCOUNT)
            HashSet<string> seen = new HashSet<string>();
            // Boost ups are deduplicated through BoostUp.Equals, which compares ProductName,
            // TariffCode and TariffSx. Service-level entries go in first, so a later balance-level
            // duplicate is dropped and the service-level instance is kept.
            HashSet<BoostUp> boostUpsOfSevice = new HashSet<BoostUp>();
            if (this.ServiceBoostUps != null)
            {
                boostUpsOfSevice.UnionWith(this.ServiceBoostUps);
            }

            this.EquipUid = equipUid;

            // Balances must not be null here. Each holder feeds the shown group names, the
            // per-group map and the deduplicated balance, spend-limit and boost-up collections.
            foreach (BalanceHolder balanceHolder in this.Balances)
            {
                // Filled only for named groups flagged toShow; hidden named groups still get a map
                // entry, but with this list left empty.
                List<BalanceItem> listOfAllItems = new List<BalanceItem>();
                // Just use the balances we need to show for the service page
                if (balanceHolder.bGroupName != null && balanceHolder.toShow)
                {
                    this.BalanceGroupNames.Add(balanceHolder.bGroupName);
                    listOfAllItems.AddRange(balanceHolder.balances);
                }
                // Every holder's items are scanned, whether shown or not, and items without a
                // UniqueId are skipped. Spend-limit items (BalGroupCd SPENDLMT) become
                // SpendControl entries and stay out of the unique balances and the boost-up merge.
                // For all other items the first one with a given UniqueId wins and later ones are
                // ignored.
                foreach (BalanceItem balanceItem in balanceHolder.balances)
                {
                    if (balanceItem.UniqueId != null)
                    {
                        if (!seen.Contains(balanceItem.UniqueId))
                        {
                            if ("SPENDLMT".Equals(balanceItem.BalGroupCd))
                            {
                                _spendLimits.Add(new SpendControl(balanceItem));
                            }
                            else
                            {
                                seen.Add(balanceItem.UniqueId);
                                this._uniqueBalances.Add(balanceItem);
                                foreach (var item in balanceItem.AvailableBoostUps)
                                {
                                    boostUpsOfSevice.Add(item);
                                }
                            }
                        }
                    }
                }
                if (balanceHolder.bGroupName != null)
                {
                    // Dictionary.Add throws ArgumentException if two holders share a group name.
                    this.BalancesOfTypeX.Add(balanceHolder.bGroupName, listOfAllItems);
                }
            }

            // The final boost-up list is ordered ascending by SortOrder.
            this.AllBoostUps = boostUpsOfSevice.ToList().OrderBy(b => b.SortOrder).ToList();
        }

        /// <summary>
        /// SQLite-Net Extensions serializes this list into the BalancesBlobbed text property when
        /// the entity is saved and restores it on read.
        /// </summary>
        [TextBlob("BalancesBlobbed")]
        public List<BalanceHolder> Balances { get; set; }
        public string BalancesBlobbed { get; set; }
        public List<BoostUp> ServiceBoostUps { get; set; }
        public string ServiceType { get; set; }

        public bool BandwidthQuotaEnabled { get; set; }
        public int Bandwidth { get; set; }
        public string BandwidthUnit { get; set; }
        public long Quota { get; set; }
        public string QuotaUnit { get; set; }
        public bool IsUnlimited { get; set; }

        public string AccessNo { get; set; }
        public decimal? TariffCharge { get; set; }
        public decimal? CreditBalanceTotal { get; set; }
        public int TariffPeriod { get; set; }

        public string CurrencySymbol { get; set; }
        public string CurrencySymbolBefore { get; set; }
        public bool Prepaid { get; set; }

        public List<string> BalanceGroupNames { get; set; }
        public string FormattedTariffCharge { get; set; }
        public List<BoostUp> AllBoostUps { get; set; }
        public string TariffPeriodAsString { get; set; }
        /// <summary>
        /// Maps each named balance group to its shown items; groups not flagged toShow map to an
        /// empty list.
        /// </summary>
        public Dictionary<string, List<BalanceItem>> BalancesOfTypeX { get; set; }
        public string FormattedPackageCharge { get; set; }
        public int PackageEquipUid { get; set; }
        public string PackageTariffDescription { get; set; }
        public string Identifier { get; set; }
        public string ServiceUid { get; set; }
        public bool RecurringPrepaid { get; set; }
        public long EquipUid { get; set; }
        public decimal? RecurCharge { get; set; }
        public decimal? FormattedRecurCharge { get; set; }
        public bool RecurEnabled { get; set; }
        public string RecurDate { get; set; }
        public string FormattedRecurDate { get; set; }
        /// <summary>
        /// Serialized under the JSON name loyaltyBalanceTotal.
        /// </summary>
        [JsonProperty("loyaltyBalanceTotal")]
        public decimal? LoyaltyPointBalanceTotal { get; set; }

        /// <summary>
        /// Holds the balances other than spend limits, one per UniqueId, and is populated only by
        /// the JSON constructor.
        /// </summary>
        private readonly List<BalanceItem> _uniqueBalances = new List<BalanceItem>();
        private readonly List<SpendControl> _spendLimits = new List<SpendControl>();

        public ActivityType Activity { get; set; }

        /// <summary>
        /// Sets each balance's ParentServiceItem back-reference on every call, then returns the
        /// internal list itself, so changes the caller makes affect this item.
        /// </summary>
        public List<BalanceItem> GetUniqueBalances()
        {
            foreach (var item in this._uniqueBalances)
            {
                item.ParentServiceItem = this;
            }
            return this._uniqueBalances;
        }

        /// <summary>
        /// Returns the internal list, not a copy; it is empty unless the JSON constructor found
        /// SPENDLMT balances.
        /// </summary>
        public List<SpendControl> GetSpendingLimits()
        {
            return this._spendLimits;
        }

        /// <summary>
        /// Set only for recurring prepaid services; the JSON constructor picks the value from
        /// expiry and the renewal flag.
        /// </summary>
        public enum ActivityType
        {
            Active,
            ActiveNonRenewing,
            InactiveNonRenewing
        }
    }

    /// <summary>
    /// Persistable holder for a list of services, kept as serialized text in ServicesBlobbed.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class ServiceItemWrapper : BusinessEntityBase
    {
        [TextBlob("ServicesBlobbed")]
        public List<ServiceItem> Services { get; set; }
        public string ServicesBlobbed { get; set; }
    }

    /// <summary>
    /// Same shape as ServiceItemWrapper, declared as a separate type.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class SingleServiceItemWrapper : BusinessEntityBase
    {
        [TextBlob("ServicesBlobbed")]
        public List<ServiceItem> Services { get; set; }
        public string ServicesBlobbed { get; set; }
    }
    /// <summary>
    /// REFRESH MANAGER
    /// </summary>
    public static class RefreshManager
    {
        // Time of last update for each data type
        private static readonly DateTime[] _lastRefreshDateTime = new DateTime[Enum.GetNames(typeof(StateInformation.RefreshType)).Length];

        /// <summary>
        /// Used by each refresh method to check if we can refresh. ie if check not been done in last 
        /// configured number of seconds use cached data
        /// </summary>
        /// <param name="type">What type we are checking</param>
        public static bool RefreshAllowed(StateInformation.RefreshType type)
        {
            // Window in seconds. It stays 60 if reading the config throws ApiCallFailedException,
            // and for any type the switch does not list. GetRefreshConfigDbResult catches that
            // exception itself and returns a new Config whose windows are 0, which allows a
            // refresh on every check for those types.
            var refreshMaxSecs_BusinessConfig_DefaultValue = 60; //BusinessConfig value will be used if BusinessManager.GetConfig doesn't throw exception
            pelrevel.mobile.BusinessLayer.Model.Config configDbResult = null;
            try
            {
                configDbResult = GetRefreshConfigDbResult();
                switch (type)
                {
                    case StateInformation.RefreshType.Bills:
                        refreshMaxSecs_BusinessConfig_DefaultValue = configDbResult.RefreshBills;
                        break;
                    case StateInformation.RefreshType.Payments:
                        refreshMaxSecs_BusinessConfig_DefaultValue = configDbResult.RefreshPayments;
                        break;
                    case StateInformation.RefreshType.Service:
                    case StateInformation.RefreshType.ServiceSingle:
                        refreshMaxSecs_BusinessConfig_DefaultValue = configDbResult.RefreshServices;
                        break;
                    case StateInformation.RefreshType.Config:
                        // Only this case tolerates a null config, falling back to a 1-second
                        // window.
                        refreshMaxSecs_BusinessConfig_DefaultValue = configDbResult?.RefreshConfig ?? 1;
                        break;
                    case StateInformation.RefreshType.UserDetails:
                        refreshMaxSecs_BusinessConfig_DefaultValue = configDbResult.RefreshUserDetails;
                        break;
                    case StateInformation.RefreshType.NetworkService:
                    {
                        // Besides setting the window, this case copies the password regex and UI
                        // control keys into the static Constants, so each check of this type
                        // refreshes those values.
                        refreshMaxSecs_BusinessConfig_DefaultValue = configDbResult.GetNetworkServiceThrottlingPeriod;
                        Constants.NetworkServicePasswordRegex = configDbResult.NetworkServicePasswordRegex;
                        Constants.SwitchUIControlEnablingKeys = configDbResult.SwitchUIControlEnablingKeys;
                        break;
                    }
                    case StateInformation.RefreshType.UpdateNetworkSettings:
                        refreshMaxSecs_BusinessConfig_DefaultValue = configDbResult.ApplyProvisioningThrottlingPeriod;
                        break;

                    // Returns true before any timestamp check, although the config has already
                    // been read.
                    case StateInformation.RefreshType.AlwaysRefresh:
                        return true;
                }
            }
            catch (ApiCallFailedException e)
            {
                Crashes.TrackError(e, new Dictionary<string, string>
                {
                    {"Type", "ApiCallFailedException"},
                    {"Reason", "Could not get refresh config."},
                    {"Additional", "Let refreshTimeSecs use its default."}
                });
            }

            // Provisioning uses a call count within a window instead of a single timestamp. If no
            // first attempt is recorded, the call is allowed, and while the count is above 0 it is
            // also allowed; this method never decrements the count. Once the count is used up,
            // calls are refused until the window since FirstProvisioningCallAttempt has passed.
            // After that the count is reloaded from config, the window restarts now, the record is
            // saved and the call is allowed. Example: with a 300 s window and the count used up
            // 100 s after the first attempt, calls are refused for another 200 s.
            if (type == StateInformation.RefreshType.UpdateNetworkSettings)
            {
                if (GetLastRefreshDateTime(type).FirstProvisioningCallAttempt != DateTime.MinValue)
                {
                    var lastRefreshDateTime = GetLastRefreshDateTime(type).FirstProvisioningCallAttempt.Add(new TimeSpan(0, 0, refreshMaxSecs_BusinessConfig_DefaultValue));
                    var isLastProvisioningAttemptACaller = lastRefreshDateTime.CompareTo(DateTime.Now) > 0;
                    if (GetLastRefreshDateTime(type).applyProvisioningPermittedCount <= 0)
                    {
                        if (isLastProvisioningAttemptACaller)
                        {
                            return false;
                        }
                        else
                        {
                            var refreshData = GetLastRefreshDateTime(type);
                            refreshData.applyProvisioningPermittedCount = GetRefreshConfigDbResult().ApplyProvisioningThrottlingCount;
                            refreshData.FirstProvisioningCallAttempt = DateTime.Now;
                            SetLastRefreshDateTime(refreshData);
                            return true;
                        }
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }
            else
            {
                // Other types are allowed once LastRefreshAttempt is older than the window. With
                // 60 s, an attempt 90 s ago allows a refresh and one 30 s ago does not. A type
                // never attempted (MinValue) is always allowed.
                return GetLastRefreshDateTime(type).LastRefreshAttempt.CompareTo(DateTime.Now.Subtract(new TimeSpan(0, 0, refreshMaxSecs_BusinessConfig_DefaultValue))) < 0;
            }
        }

        /// <summary>
        /// Shows "---" until a successful refresh is recorded; otherwise it shows the short date
        /// and time ("g") in the culture the platform service derives from the region.
        /// </summary>
        public static string GetLastRefreshString(StateInformation.RefreshType type)
        {
            var lastRefreshDt = GetLastRefreshDateTime(type).LastSuccessfulRefresh;
            return lastRefreshDt == DateTime.MinValue ? "---" : lastRefreshDt.ToString("g", DependencyService.Get<IRegionCultureInfo>().GetCurrentCultureInfoBasedOnRegion());
        }

        /// <summary>
        /// Returns the stored record or, if none exists, a new unsaved one with both timestamps at
        /// MinValue; changes to it persist only through SetLastRefreshDateTime.
        /// </summary>
        public static LastRefresh GetLastRefreshDateTime(StateInformation.RefreshType type)
        {
            var refreshData = DatabaseService.Instance.GetRefreshDetails(type);
            if (refreshData == null)
            {
                refreshData = new LastRefresh();
                refreshData.Type = type;
                refreshData.LastSuccessfulRefresh = DateTime.MinValue;
                refreshData.LastRefreshAttempt = DateTime.MinValue;
            }
            return refreshData;
        }

        public static void SetLastRefreshDateTime(LastRefresh lastRefresh)
        {
            DatabaseService.Instance.AddRefreshDetails(lastRefresh);
        }

        /// <summary>
        /// Inserts the last-refresh text into the localized LastRefreshTime template.
        /// </summary>
        public static string GetLastRefreshStringFormatted(StateInformation.RefreshType refreshType)
        {
            return string.Format(AppResources.LastRefreshTime, GetLastRefreshString(refreshType));
        }

        /// <summary>
        /// Prefers the first stored Config row and calls BusinessManager.GetConfig only when the
        /// table is empty. An ApiCallFailedException is logged to App Center and replaced by a new
        /// Config, with refresh windows of 0 and a throttling count of 3.
        /// </summary>
        public static pelrevel.mobile.BusinessLayer.Model.Config GetRefreshConfigDbResult()//returns BusinessConfig refreshValue can be used
        {
            var resultFromDatabase = DatabaseService.Instance.GetAllItems<pelrevel.mobile.BusinessLayer.Model.Config>();
            try
            {
                return resultFromDatabase.Count > 0 ? resultFromDatabase[0] : BusinessManager.GetConfig(forceExecute: false);
            }
            catch (ApiCallFailedException e)
            {
                Crashes.TrackError(e, new Dictionary<string, string>
                {
                    {"Type", "ApiCallFailedException"},
                    {"Reason", "Could not get refresh config."},
                    {"Additional", "Let refreshTimeSecs use its default."}
                });
                return new pelrevel.mobile.BusinessLayer.Model.Config();//Default
            }
        }
    }

    /// <summary>
    /// Simple label/value row; Heading and BillTotal are not set by the constructor.
    /// </summary>
    public class TableRow
    {
        public TableRow(string firstTextItem, string value)
        {
            this.FirstTextItem = firstTextItem;
            this.Value = value;
        }
        public string FirstTextItem { get; set; }
        public string Value { get; set; }
        public string Heading { get; set; }
        public string BillTotal { get; set; }
    }
}
