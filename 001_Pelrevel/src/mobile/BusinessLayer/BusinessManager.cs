using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using Pelrevel.BusinessLayer.Model;
using Pelrevel.Helpers;
using Pelrevel.Models;
using pelrevel.mobile.BusinessLayer.Contracts;
using pelrevel.mobile.BusinessLayer.Model;
using pelrevel.mobile.Web;
using SqliteAsync.Services;
using RefreshType = StateInformation.RefreshType;

namespace pelrevel.mobile.BusinessLayer
{
    /// <summary>
    /// The app's synchronous access to the self-care server (paths in the REST contract) and to the
    /// stored copies of its answers. Cached reads follow RefreshManager: fetch when the refresh type
    /// allows it, store the answer and stamp LastSuccessfulRefresh; otherwise, or when the call fails,
    /// answer the stored row.
    /// </summary>
    public static class BusinessManager
    {
        private static readonly RestService Rest = new RestService();
        private static DatabaseService Db => DatabaseService.Instance;

        /// <summary>
        /// Set while a server answer is being read on this thread: model constructors that ask for
        /// personal details, auth or config then get the stored rows instead of starting a call.
        /// </summary>
        [ThreadStatic] private static bool inCall;

        /// <summary>
        /// Access number of the service whose network settings are being shown.
        /// </summary>
        public static string NetworkServiceAccessNo { get; set; }

        #region Helpers

        private static T Stored<T>() where T : BusinessEntityBase, new() => Db.GetAllItems<T>().FirstOrDefault();

        private static string Esc(object value) => Uri.EscapeDataString(Convert.ToString(value, CultureInfo.InvariantCulture) ?? "");

        /// <summary>
        /// A stable row key for answers that belong to one service or package.
        /// </summary>
        private static int Key(string value) => (value ?? "").Aggregate(17, (h, c) => unchecked(h * 31 + c));

        /// <summary>
        /// Calls the server with the stored session token. An expired token (401 with 477) is renewed once
        /// through UpdateToken and the call repeated.
        /// </summary>
        private static T Call<T>(string path, RestService.RestMethod method = RestService.RestMethod.Get, object body = null, bool extendedTimeout = false, bool retry = true)
        {
            var outer = inCall;
            inCall = true;
            try
            {
                return Rest.RestCall<T>(path, method, GetAuth().Token?.GetAuthString(), true, body, true, extendedTimeout);
            }
            catch (ApiCallFailedException e)
            {
                if (!retry || e.HttpMessage?.StatusCode != HttpStatusCode.Unauthorized || LoginManager.contentToInt(e.HttpMessage) != 477
                    || UpdateToken().statusCode != (int)HttpStatusCode.OK)
                {
                    throw;
                }
            }
            finally
            {
                inCall = outer;
            }
            return Call<T>(path, method, body, extendedTimeout, false);
        }

        /// <summary>
        /// Posts (or puts) body and answers the result code (0 = success), dropping the refresh stamps of
        /// the cached data it changes.
        /// </summary>
        private static int Post(string path, object body, RestService.RestMethod method = RestService.RestMethod.Post, bool extendedTimeout = false, params RefreshType[] changes)
        {
            int code = Call<ApiResponse>(path, method, body, extendedTimeout).responseCode;
            foreach (var type in changes)
            {
                Db.RemoveRefreshDetails(type);
            }
            return code;
        }

        /// <summary>
        /// The stored row of W (only a row stored under key counts), refreshed from fetch when RefreshManager
        /// allows it or nothing fits. A failed fetch answers the stored row, or throws when there is none.
        /// </summary>
        private static W Cached<W>(RefreshType type, Func<W> fetch, int key = 0) where W : BusinessEntityBase, new()
        {
            var stored = Stored<W>();
            if (stored?.Id != key)
            {
                stored = null;
            }
            if (stored != null && (inCall || !RefreshManager.RefreshAllowed(type)))
            {
                return stored;
            }
            var refresh = RefreshManager.GetLastRefreshDateTime(type);
            refresh.LastRefreshAttempt = DateTime.Now;
            RefreshManager.SetLastRefreshDateTime(refresh);
            try
            {
                var fresh = fetch();
                if (fresh == null)
                {
                    return stored;
                }
                fresh.Id = key;
                Db.AddItem(fresh);
                refresh.LastSuccessfulRefresh = DateTime.Now;
                RefreshManager.SetLastRefreshDateTime(refresh);
                return fresh;
            }
            catch (ApiCallFailedException) when (stored != null)
            {
                return stored;
            }
        }

        private static W Cached<W>(RefreshType type, string path, int key = 0) where W : BusinessEntityBase, new() => Cached(type, () => Call<W>(path), key);
        #endregion

        #region Login, auth, session

        public static LoginDetails GetLoginDetails() => Stored<LoginDetails>();

        public static AppVersionsWrapper GetStoredVersionDetails() => Stored<AppVersionsWrapper>();

        public static string GetPrimaryAccessNumber() => GetLoginDetails()?.AccessNumber;

        /// <summary>
        /// The Auth stored at login; it only changes through login and UpdateToken, so every call answers
        /// the stored row.
        /// </summary>
        public static Auth GetAuth(bool forceExecute = false) => Stored<Auth>() ?? new Auth { Token = new Token() };

        /// <summary>
        /// Logs in again with the stored login details and stores the new Auth.
        /// </summary>
        public static Auth UpdateToken()
        {
            var details = GetLoginDetails();
            var auth = details == null ? null : LoginManager.VerifyLoginAsyncRestCall(details.Username.ToLowerInvariant(), details.Password, details.AccessNumber);
            if (auth?.statusCode == (int)HttpStatusCode.OK)
            {
                Db.AddItem(auth);
            }
            return auth ?? new Auth { statusCode = (int)HttpStatusCode.Unauthorized };
        }

        public static AuthServicesList GetServicesForUser() => Cached(RefreshType.ServicesForUser, () =>
            LoginManager.GetServicesForUser(GetLoginDetails().Username, GetLoginDetails().Password));

        public static Session GetOrStartSession(bool extendedTimeout)
        {
            var session = Stored<Session>();
            if (session == null)
            {
                session = Rest.RestCall<Session>("/auth/session/v1", RestService.RestMethod.Post, null, false, null, true, extendedTimeout);
                Db.AddItem(session);
            }
            return session;
        }

        public static void ClearSession() => Db.DeleteAll<Session>();

        public static void EndSession()
        {
            var session = Stored<Session>();
            try
            {
                if (session != null)
                {
                    Rest.RestCall<HttpResponseMessage>("/auth/session/v1/" + Esc(session.SessionId), RestService.RestMethod.Delete, null, false, null, false, false);
                }
            }
            catch (ApiCallFailedException)
            {
                // The session may already be gone on the server.
            }
            ClearSession();
        }
        #endregion

        #region Account, config

        /// <summary>
        /// forceExecute refreshes a stored config when RefreshManager allows it; without it a stored config
        /// is answered as is. With none stored the config is always fetched.
        /// </summary>
        public static Config GetConfig(bool forceExecute = false)
        {
            var stored = Stored<Config>();
            return stored != null && (!forceExecute || inCall) ? stored : Cached<Config>(RefreshType.Config, "/config/v1");
        }

        /// <summary>
        /// Never null: with nothing stored and no answer it gives empty details.
        /// </summary>
        public static PersonalDetails GetPersonalDetails()
        {
            try
            {
                return Cached<PersonalDetailsWrapper>(RefreshType.UserDetails, "/user/details/v1")?.User ?? new PersonalDetails();
            }
            catch (ApiCallFailedException)
            {
                return new PersonalDetails();
            }
        }

        public static int SaveAccountDetails(string billMediaCd, string email, string phone1, string phone2, bool marketingConsent) =>
            Post("/user/details/v1", new AccountUpdateDetails(billMediaCd, email, phone1, phone2, marketingConsent), RestService.RestMethod.Put, changes: RefreshType.UserDetails);

        public static MoreApp GetMoreApp() => Cached<MoreApp>(RefreshType.AlwaysRefresh, "/moreapps/v1");
        #endregion

        #region Services

        public static List<ServiceItem> GetAllServices() => Cached<ServiceItemWrapper>(RefreshType.Service, "/services/v1").Services;

        public static ServiceItem GetPrimaryService(string accessNo) =>
            Cached<SingleServiceItemWrapper>(RefreshType.ServiceSingle, "/services/v1/" + Esc(accessNo), Key(accessNo)).Services?.FirstOrDefault();

        public static ServiceItem GetGiftService(string accessNo)
        {
            var gift = Call<GiftService>("/services/gift/v1/" + Esc(accessNo));
            return new ServiceItem(gift.AccessNo, gift.ServiceType, gift.Prepaid) { AllBoostUps = gift.AllBoostUps };
        }

        public static int PostSerivceToggle(PostServiceToggle toggle) =>
            Post("/services/toggle/v1", toggle, changes: new[] { RefreshType.Service, RefreshType.ServiceSingle });

        public static ApiResponse GetIsBalanceTranferrable(string accessNo) => Call<ApiResponse>("/balance/transfer/v1/" + Esc(accessNo));

        public static ApiResponse submitBalanceTransferrable(BalanceTransfer transfer) =>
            new ApiResponse { responseCode = Post("/balance/transfer/v1", transfer, changes: new[] { RefreshType.Service, RefreshType.ServiceSingle }) };
        #endregion

        #region Bills, usage, payments

        public static ObservableCollection<BillItem> GetBills() => Cached<BillItemWrapper>(RefreshType.Bills, "/bills/v1").Bills;

        public static HttpResponseMessage GetBillPDF(long billId) => Call<HttpResponseMessage>("/bills/v1/" + billId + "/pdf");

        public static UsageRecordsWrapper GetBilledUsageDetails(long billId, string type, int offset, int limit, string filter, string sort) =>
            Call<UsageRecordsWrapper>("/usage/billed/v1/" + billId + UsageQuery(type, offset, limit, filter, sort));

        public static UsageRecordsWrapper GetBalanceUsageDetails(string serviceUid, string balanceUid, string type, int offset, int limit, string filter, string sort) =>
            Call<UsageRecordsWrapper>("/usage/balance/v1/" + Esc(serviceUid) + "/" + Esc(balanceUid) + UsageQuery(type, offset, limit, filter, sort));

        /// <summary>
        /// filter is the app's own "&amp;name=value" fragment; sort a comma list such as "origin,-amount".
        /// </summary>
        private static string UsageQuery(string type, int offset, int limit, string filter, string sort) =>
            "?type=" + Esc(type) + "&offset=" + offset + "&limit=" + limit + filter + (string.IsNullOrEmpty(sort) ? "" : "&sort=" + sort);

        public static List<string> GetFilters(bool isBill) => Call<List<string>>("/usage/filters/v1?bill=" + (isBill ? "true" : "false"));

        public static List<PaymentItem> GetPayments() => Cached<PaymentItemWrapper>(RefreshType.Payments, "/payments/v1").Payments;

        /// <summary>
        /// The stored card; a card with UID Constants.UID_ON_API_FAILURE_STR when the server could not be asked.
        /// </summary>
        public static PaymentCard GetPaymentCard()
        {
            try
            {
                return Call<PaymentCard>("/payments/card/v1") ?? new PaymentCard();
            }
            catch (ApiCallFailedException)
            {
                return new PaymentCard { cardUID = Constants.UID_ON_API_FAILURE_STR };
            }
        }

        public static HostedPaymentWrapper GetHostedPaymentDetails(decimal amount, string description) =>
            Call<HostedPaymentWrapper>("/payments/hosted/v1?amount=" + Esc(amount) + "&description=" + Esc(description), extendedTimeout: true);

        /// <summary>
        /// A bill payment by the stored card; the payments and the amount owed are read afresh after it.
        /// </summary>
        public static int PostPayment(decimal transAmount) =>
            Post("/payments/v1", new PostPayment(transAmount), changes: new[] { RefreshType.Payments, RefreshType.UserDetails });

        /// <summary>
        /// A bill payment made on the hosted page of the gateway order orderId.
        /// </summary>
        public static int PostHostedPayment(string orderId, decimal transAmount) =>
            Post("/payments/hosted/v1/" + Esc(orderId), new PostPayment(transAmount), extendedTimeout: true, changes: new[] { RefreshType.Payments, RefreshType.UserDetails });
        #endregion

        #region Boost-ups

        public static int PostBoostUp(string tariffCode, string tariffSx, string tariffVersion, string accessNo, bool byCredit, bool byLoyaltyPoints, string byInvoice, string productPrepaidYN) =>
            Post("/boostups/v1", new PostBoostUp(tariffCode, tariffSx, int.Parse(tariffVersion), accessNo, byCredit, productPrepaidYN, byInvoice, byLoyaltyPoints),
                changes: new[] { RefreshType.Service, RefreshType.ServiceSingle, RefreshType.UserDetails });

        public static int PostBoostUpForGifting(string tariffCode, string tariffSx, string tariffVersion, string gifteeAccessNo, string donorAccountNo, bool donorPrepaid,
            string donorAccessNo, string giftMessage, bool byCredit, bool byLoyaltyPoints, bool byInvoice) =>
            Post("/boostups/gift/v1", new PostBoostUpForGifting(tariffCode, tariffSx, int.Parse(tariffVersion), gifteeAccessNo, byCredit, donorAccountNo, donorPrepaid,
                donorAccessNo, giftMessage, byLoyaltyPoints, byInvoice), changes: new[] { RefreshType.Service, RefreshType.ServiceSingle, RefreshType.UserDetails });

        public static HostedPaymentWrapper GetHostedTopUpDetails(string tariffCode, string tariffSx, string tariffVersion, bool storeCard) =>
            Call<HostedPaymentWrapper>("/boostups/hosted/v1?tariffCode=" + Esc(tariffCode) + "&tariffSx=" + Esc(tariffSx) + "&tariffVersion=" + Esc(tariffVersion)
                + "&storeCard=" + (storeCard ? "true" : "false"), extendedTimeout: true);

        public static int PostHostedTopUp(string orderId, string tariffCode, string tariffSx, string tariffVersion, string accessNo, bool storeCard) =>
            Post("/boostups/hosted/v1", new HostedTopUp(orderId, tariffCode, tariffSx, tariffVersion, accessNo, storeCard), extendedTimeout: true,
                changes: new[] { RefreshType.Service, RefreshType.ServiceSingle });

        public static int PostHostedTopUpForGifting(string orderId, string tariffCode, string tariffSx, string tariffVersion, string gifteeAccessNo, string donorAccountNo,
            bool donorPrepaid, string donorAccessNo, string giftMessage, bool byCredit, bool storeCard) =>
            Post("/boostups/hosted/gift/v1", new HostedTopupForGifting(orderId, tariffCode, tariffSx, tariffVersion, gifteeAccessNo, byCredit, donorAccountNo, donorPrepaid,
                donorAccessNo, giftMessage, storeCard), extendedTimeout: true, changes: new[] { RefreshType.Service, RefreshType.ServiceSingle });
        #endregion

        #region Packages

        public static PackageDetailItemWrapper GetServiceAndPackageDetails(long packageUid) =>
            Cached<PackageDetailItemWrapper>(RefreshType.Package, "/packages/v1/" + packageUid, unchecked((int)packageUid));

        public static int ChangePackageOptions(long packageUid, List<ProductDetailItem> included, List<ProductDetailItem> excluded, UpfrontPaymentsDetailItem upfront) =>
            Post("/packages/v1", new ChangePackageOptionsDetails(packageUid, included, excluded, upfront), changes: new[] { RefreshType.Package, RefreshType.Service, RefreshType.ServiceSingle });

        public static int PostHostedUpfrontCharge(string orderId, long packageUid, List<ProductDetailItem> included, List<ProductDetailItem> excluded) =>
            Post("/packages/hosted/v1", new HostedChangePackageOptionsDetails(orderId, packageUid, included, excluded), extendedTimeout: true,
                changes: new[] { RefreshType.Package, RefreshType.Service, RefreshType.ServiceSingle });
        #endregion

        #region Issues

        /// <summary>
        /// The account's issues that are open (or closed), of the service equipUid when given, and the one
        /// with id when id is not 0; null when none is.
        /// </summary>
        public static List<IssueItem> GetIssues(bool open, long? equipUid, long id)
        {
            var issues = Cached<IssueWrapper>(RefreshType.Issues, "/issues/v1").Issues?
                .Where(i => i.open == open && (equipUid == null || i.relatedId == equipUid.ToString()) && (id == 0 || i.id == id)).ToList();
            return issues?.Count > 0 ? issues : null;
        }

        public static List<IssueType> GetIssueTypes() => Call<List<IssueType>>("/issues/types/v1");

        public static int CreateIssue(IssueItem issue) => Post("/issues/v1", issue, changes: RefreshType.Issues);

        public static int ModifyIssue(long id, string relatedId, bool serviceRelated, bool statusChange, string note) =>
            Post("/issues/v1", new IssueModification(id, relatedId, serviceRelated, statusChange, note), RestService.RestMethod.Put, changes: RefreshType.Issues);
        #endregion

        #region Network services

        public static RawResponse GetNetworkServicesForUser(string accessNo) =>
            Cached<RawResponse>(RefreshType.NetworkService, "/network/services/v1/" + Esc(accessNo), Key(accessNo));

        /// <summary>
        /// Applies a network setting, at most ApplyProvisioningThrottlingCount times within
        /// ApplyProvisioningThrottlingPeriod seconds of the first call; -1 while suspended.
        /// </summary>
        public static int UpdateNetworkServicesForUser(NetworkSettingsOP settings)
        {
            if (!RefreshManager.RefreshAllowed(RefreshType.UpdateNetworkSettings))
            {
                return -1;
            }
            var config = RefreshManager.GetRefreshConfigDbResult();
            var refresh = RefreshManager.GetLastRefreshDateTime(RefreshType.UpdateNetworkSettings);
            if (refresh.FirstProvisioningCallAttempt.AddSeconds(config.ApplyProvisioningThrottlingPeriod) < DateTime.Now)
            {
                refresh.FirstProvisioningCallAttempt = DateTime.Now;
                refresh.applyProvisioningPermittedCount = config.ApplyProvisioningThrottlingCount;
            }
            refresh.applyProvisioningPermittedCount--;
            refresh.LastRefreshAttempt = DateTime.Now;
            RefreshManager.SetLastRefreshDateTime(refresh);
            return Post("/network/services/v1", settings, changes: RefreshType.NetworkService);
        }
        #endregion

        #region Spend limits

        /// <summary>
        /// Sets the limit of one SPENDLMT balance (spendLimit null removes it).
        /// </summary>
        public static int PostSpendControl(PostSpendControl spendControl) =>
            Post("/spendcontrol/v1", spendControl, changes: new[] { RefreshType.Service, RefreshType.ServiceSingle });
        #endregion
    }
}
