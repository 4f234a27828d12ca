/*
 * Holds the app-wide strings and numbers that other code uses: message titles, timeouts,
 * notification preference tags, storage keys, OAuth scopes and payment markers. Members declared
 * const are built into callers at compile time. Members declared static but not readonly are
 * ordinary fields that any code can reassign at run time.
 */
using pelrevel.mobile.BusinessLayer;

namespace Pelrevel.Helpers
{
    public static class Constants
    {
        // Constants
        public const string LogTag = "PelrevelApp";


        // Messages
        public const string SignInFailed = "Sign-in Failed";
        /// <summary>
        /// These are user-facing message titles, used as they stand and not localised here.
        /// </summary>
        public const string InvalidAmount = "Invalid Amount";
        public const string PaymentFailed = "Payment Failed";
        public const string RaiseIssueFailed = "Raising a new Issue has failed";
        public const string ModifyIssueFailed = "Modifying ssue has failed";
        public const string ScrollToTheEnd = "Scroll to the end of the list";
        public const string OnResume = "OnResume";
        public const string BoostUnsuccessful = "Boost Unsuccessful";
        public const string TopUpUnsuccessful = "TopUp Unsuccessful";
        public const string AppNoLongerSupported = "AppNoLongerSupported";

        /// <summary>
        /// This is the usual API request timeout. The extended value below has to stay larger than
        /// it, or the hosted page would not time out first.
        /// </summary>
        public const double DefaultApiRequestTimeout = 25;

        // Increased timeout to allow hosted page idle page transactions to timeout first
        public const double ExtendedHostedPageApiRequestTimeout = 40;

        public const uint FadeLength = 250; /* ms, must be a uint rather than ann int */

        // Push notifications
        public const string NotificationSettingsPreferences = "NotificationSettings";
        /// <summary>
        /// These are the tag keys for notification preferences. Their values have to match the tag
        /// names stored with OneSignal, or saved preferences won't line up.
        /// </summary>
        public const string OneSignalTags = "OneSignalTags";
        public const string PrefTagBillBeingReady = "pref-bill-ready";
        public const string PrefTagBillBeingOverDue = "pref-bill-being-overdue";
        public const string PrefTagBillBeingNearlyOverDue = "pref-bill-being-nearly-overdue";
        public const string PrefTagContractEndedOnly = "pref-contract-ended";
        public const string PrefTagContractNearlyEndedOnly = "pref-contract-nearly-ended";
        public const string PrefTagNewOrderOnly = "pref-new-order";
        public const string PrefTagOrderUpdatesOnly = "pref-order-updates";
        public const string BillId = "bill-id";

        public const string RentalChargePrefix = "R";
        public const string PurchaseChargePrefix = "P";
        /// <summary>
        /// The string and long forms of the same -256 sentinel. Change both together so that
        /// comparisons still agree.
        /// </summary>
        public const string UID_ON_API_FAILURE_STR = "-256";
        public const long UID_ON_API_FAILURE = -256L;

        public const string DisplayInfo = "displayInfo";

        /// <summary>
        /// These are the keys that the saved auth state and service discovery data are stored
        /// under.
        /// </summary>
        public const string AuthStateKey = "authState";
        public const string AuthServiceDiscoveryKey = "authServiceDiscovery";

        /// <summary>
        /// The array is readonly but its elements are not, so any code can overwrite a scope in
        /// place.
        /// </summary>
        public static readonly string[] Scopes = { "openid", "profile", "email", "offline_access" };
        public const string AuthorizationServerId = "MobileAppTest";
        public const string NavigateToMain = "NavigateToMain";
        public const string NavigateToLogin = "NavigateToLogin";

        public const uint ResponseCodeInsufficientCredit = 1000;
        /// <summary>
        /// From this point most values are static fields rather than const. That means they can't
        /// be used in switch case labels or attribute arguments, and they can be changed at run
        /// time.
        /// </summary>
        public static string NetworkServicePasswordRegex = "tmNetworkServicePasswordReset";
        public static string OfflineToken = "OfflineToken";
        public static string KeycloakUserName = "KeycloakUserName";
        public static string KeycloakUserId = "KeycloakUserId";
        public static string LoginActions = "login-actions";
        /// <summary>
        /// These are mutable paging values shared by all callers. Changing one affects every user
        /// of the class.
        /// </summary>
        public static int limit = 5;
        public static int count = 0;
        public static int offset = 0;
        public static string BiometricEnable = "biometricEnable";
        public static string IsUserLoggedOut = "isUserLoggedOut";
        public static string FirstTimeLogin = "firstTimeLogin";
        public static string BiometricAvailable = "biometricAvailable";
        public static string BiometricAuthPassdata = "passData";
        public static string BiometricNonEnrolled = "biometricNonEnrolled";
        public static string SessionExpired = "sessionExpired";
        public static string UnauthorisedUpdatetoken = "unauthorised - Update token";
        /// <summary>
        /// Holds the text "false", not a bool, so it has to be compared as a string.
        /// </summary>
        public static string IsBiometricAuthenticate = "false";
        public static string D = "d";
        public static string S = "s";
        public static string I = "i";
        /// <summary>
        /// A comma-separated list of the texts that count as "enabled". Callers have to split it on
        /// commas before checking a value against it.
        /// </summary>
        public static string SwitchUIControlEnablingKeys = "y,true,yes,enable,1,on";
        public const string CyberSource = "cybersource";
        public const string MasterCard = "mastercard";
        /// <summary>
        /// These are path suffixes compared against transaction result URLs.
        /// </summary>
        public const string TransactionCancelled = "/canceled";
        public const string TransactionError = "/error";
        public static int FailuerCount = 4;


        public static string LoyaltyPointsTotal = "LoyaltyPointsTotal";

        /// <summary>
        /// Upper-case names for kinds of unit, compared as exact strings.
        /// </summary>
        public const string Money = "MONEY";
        public const string Time = "TIME";
        public const string DataVolume = "DATAVOLUME";
        public const string Quantity = "QUANTITY";
        public static string AppStoreSchema = "itms-apps:";
        public static string Loyalty = "LOYALTY";

        public static string Mask = "mask";
    }
}
