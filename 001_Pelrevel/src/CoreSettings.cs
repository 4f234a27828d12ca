/*
 * Holds the build's fixed configuration behind one lazily created instance reached through
 * Current. It covers server and sign-in addresses, feature switches, display flags, the release
 * number, font names, analytics keys and the SSL pin list. Most values are constants returned by
 * getters. The five address properties first read an environment variable and use a built-in
 * address only when that variable is unset. Feature switches use "On"/"Off" and display flags
 * "Y"/"N", and callers such as App and the tab strategies compare them by exact, case-sensitive
 * string equality.
 */
using System.Collections.Generic;

namespace Pelrevel
{
    public class CoreSettings
    {
        #region BuildTimeResources

        /// <summary>
        /// Created on the first read of Current; every later read returns that same instance, so
        /// PaymentCodes entries are shared by all callers.
        /// </summary>
        private static CoreSettings _current = null;
        public static CoreSettings Current
        {
            get
            {
                if (_current == null)
                {
                    _current = new CoreSettings();
                }
                return _current;
            }
        }
        #endregion

        #region MobileCompanyResources
        public string CompanyName
        {
            get
            {
                return "galrilor";
            }
        }

        /// <summary>
        /// Reads the environment on every access. The built-in address is used only when the
        /// variable is unset, because an empty value comes back as an empty string rather than
        /// null.
        /// </summary>
        public string BaseServerUrl
        {
            get
            {
                return System.Environment.GetEnvironmentVariable("PELREVEL_BASE_SERVER_URL") ?? "https://selfcare.example:8443";
            }
        }

        /// <summary>
        /// Same override rule as BaseServerUrl, using its own variable; SignUpUrl and
        /// ForgottenPasswordUrl below follow it too.
        /// </summary>
        public string SelfServiceUrl
        {
            get
            {
                return System.Environment.GetEnvironmentVariable("PELREVEL_SELF_SERVICE_URL") ?? "https://selfcare.example";
            }
        }

        public string SignUpUrl
        {
            get
            {
                return System.Environment.GetEnvironmentVariable("PELREVEL_SIGN_UP_URL") ?? "https://selfcare.example/my-account#standalone-registration";
            }
        }

        public string ForgottenPasswordUrl
        {
            get
            {
                return System.Environment.GetEnvironmentVariable("PELREVEL_FORGOTTEN_PASSWORD_URL") ?? "https://selfcare.example/my-account?emailaddress=#forgotten-password";
            }
        }

        /// <summary>
        /// Also overridable by environment variable. The fallback is an OpenID Connect endpoint
        /// path, used together with the client id and redirect address below.
        /// </summary>
        public string KeycloakBaseUrl
        {
            get
            {
                 return System.Environment.GetEnvironmentVariable("PELREVEL_KEYCLOAK_BASE_URL") ?? "https://selfcare.example:15943/auth/realms/CERPROD_SELF/protocol/openid-connect";
            }
        }

        public string KeycloakClientId
        {
            get
            {
                return "YOUR_KEYCLOAK_CLIENT_ID";
            }
        }

        public string KeycloakRedirectUrl
        {
            get
            {
                return "pelrevelscheme://selfcare.example/*";
            }
        }


        public string FuncSwitchKeycloakAuthOnOff
        {
            get
            {
                return "On";
            }
        }

        public string FuncSwitchAsymmetricEncryptionOnOff
        {
            get
            {
                return "Off";
            }
        }

        public string FuncSwitchPaymentsOnOff
        {
            get
            {
                return "Off";
            }
        }

        public string FuncSwitchBoostsOnOff
        {
            get
            {
                return "On";
            }
        }

        public string FuncSwitchAdvancePaymentsOnOff
        {
            get
            {
                return "Off";
            }
        }

        public string FuncSwitchNotificationsOnOff
        {
            get
            {
                return "On";
            }
        }

        public string ShowHidePasswordYN
        {
            get
            {
                return "";
            }
        }

        /// <summary>
        /// Read once into App.WalkthroughEnabled when App initialises. It decides whether the login
        /// and home routes go through MasterWalkthroughPage.
        /// </summary>
        public string FuncSwitchWalkthroughOnOff
        {
            get
            {
                return "On";
            }
        }

        public string FuncSwitchViewPackagesOnOff
        {
            get
            {
                return "On";
            }
        }

        public string FuncSwitchChangeOptionsOnOff
        {
            get
            {
                return "On";
            }
        }

        public string FuncSwitchViewUsageOnOff
        {
            get
            {
                return "On";
            }
        }

        /// <summary>
        /// The tab strategies compare this with "Off", so any other value, including "off", keeps
        /// the payments tab.
        /// </summary>
        public string FuncSwitchViewPaymentsTabOnOff
        {
            get
            {
                return "On";
            }
        }

        public string FuncSwitchAccountDetailsOnOff
        {
            get
            {
                return "On";
            }
        }

        public string FuncSwitchBillDeliveryOnOffReadOnly
        {
            get
            {
                return "On";
            }
        }

        public string FuncSwitchContactNumbersOnOffReadOnly
        {
            get
            {
                return "On";
            }
        }

        public string FuncSwitchMarketingConsentOnOffReadOnly
        {
            get
            {
                return "Off";
            }
        }

        public string FuncSwitchIssuesOnOff
        {
            get
            {
                return "Off";
            }
        }

        public string FuncNetworkSettingOnOff
        {
            get
            {
                return "Off";
            }
        }

        public string NetworkServicePasswordFieldIdentifierKey
        {
            get
            {
                return "{PASSWORD}";
            }
        }

        public string FuncSwitchGiftingOnOff
        {
            get
            {
                return "Off";
            }
        }

        public string FuncSwitchRecurringPrepaidPlansOnOff
        {
            get
            {
                return "Off";
            }
        }

        public string FuncSwitchSpendControlsOnOff
        {
            get
            {
                return "On";
            }
        }

        public string FuncSwitchThirdPartyAppOnOff
        {
            get
            {
                return "Off";
            }
        }

        /// <summary>
        /// App compares this with "On" both at startup and in GoToBiometricPage; any other value
        /// skips the biometric login page.
        /// </summary>
        public string FuncSwitchBiometricOnOff
        {
            get
            {
                return "On";
            }
        }


        public string FuncSwitchQRGenerateOnOff
        {
            get
            {
                return "Off";
            }
        }

        public string FuncSwitchLoyaltyPointsOnOff
        {
            get
            {
                return "off";
            }
        }

        public string FuncSwitchBalancetransferOnOff
        {
            get
            {
                return "Off";
            }
        }

        public string ShowContactNumberDisclaimerYN
        {
            get
            {
                return "{CONTACT_DISCLAIMER}";
            }
        }

        public string SecureWindowYN
        {
            get
            {
                return "Y";
            }
        }

        public string ShowBannerImageYN
        {
            get
            {
                return "{GIFTING_BANNER}";
            }
        }

        public string ShowMoreAppsBannerImageYN
        {
            get
            {
                return "Y";
            }
        }

        public string ShowSignUpLink
        {
            get
            {
                return "Y";
            }
        }

        /// <summary>
        /// A boolean word rather than Y or N, unlike the neighbouring flags.
        /// </summary>
        public string SortBillGraphAsc
        {
            get
            {
                return "true";
            }
        }

        public string FillCarouselClockwiseYN
        {
            get
            {
                return "Y";
            }
        }

        public string InvertPreallocFillYN
        {
            get
            {
                return "Y";
            }
        }

        public string ShowPricesInServicesTabYN
        {
            get
            {
                return "Y";
            }
        }

        public string ShowRentalPriceForReccuringPrepaidYN
        {
            get
            {
                return "Y";
            }
        }

        public string GradientFillYN
        {
            get
            {
                return "N";
            }
        }

        public string UnderlinedWebLinksYN
        {
            get
            {
                return "N";
            }
        }

        public string ChartBarStyle
        {
            get
            {
                return "Default";
            }
        }

        public string CurrencyPosFromDeviceYN
        {
            get
            {
                return "N";
            }
        }

        public string ShowCreditAccountBalanceYN
        {
            get
            {
                return "Y";
            }
        }

        public string ControlRoundedCornerYN
        {
            get
            {
                return "N";
            }
        }

        public string LinkLayoutOrientationHorizontalYN
        {
            get
            {
                return "N";
            }
        }

        public string ShowToastForPostAPIFailuresYN
        {
            get
            {
                return "N";
            }
        }

        public string WrapBalanceDescriptionsYN
        {
            get
            {
                return "N";
            }
        }

        public string ReleaseConfiguration
        {
            get
            {
                return "Galrilor Release";
            }
        }

        /// <summary>
        /// Compared by VersionChecks with the stored release. Changing it makes the next start with
        /// a stored login refresh the token and reload configuration. AboutPage also shows it in
        /// parentheses.
        /// </summary>
        public string ReleaseNumber
        {
            get
            {
                return "22.2.0.13";
            }
        }

        /// <summary>
        /// Copied into App.IOSDefaultFont, and combined with FontFileExt and DefaultFontName into
        /// App.AndroidDefaultFont.
        /// </summary>
        public string DefaultFontFileNoExt
        {
            get
            {
                return "Ubuntu-R";
            }
        }
        /// <summary>
        /// Empty here, so App substitutes "ttf".
        /// </summary>
        public string FontFileExt
        {
            get
            {
                return "";
            }
        }
        public string DefaultFontName
        {
            get
            {
                return "Ubuntu";
            }
        }

        /// <summary>
        /// Both platform keys go into the single start string that App passes to App Center.
        /// </summary>
        public string AppCenterSecretiOS
        {
            get
            {
                return "YOUR_APPCENTER_IOS_SECRET";
            }
        }

        public string AppCenterSecretDroid
        {
            get
            {
                return "YOUR_APPCENTER_ANDROID_SECRET";
            }
        }

        public string OneSignalSecret
        {
            get
            {
                return "YOUR_ONESIGNAL_APP_ID";
            }
        }

        /// <summary>
        /// Two codes separated by a semicolon; BillMediaPostal uses the same form.
        /// </summary>
        public string BillMediaEmail
        {
            get
            {
                return "ONLINE;EMAIL";
            }
        }

        public string BillMediaPostal
        {
            get
            {
                return "DISK_BILL;PRINT";
            }
        }

        /// <summary>
        /// Empty, so SslUtilities finds no pins and ApplySslPinning returns true for every host.
        /// The format is entries separated by "|", each a domain, a colon and comma-separated
        /// Base64 SHA-256 public-key digests. A value wrapped in braces also counts as unset.
        /// </summary>
        public string PinnedDomains
        {
            get
            {
                return "";
            }
        }

        #endregion

        #region "PaymentCodes"

        /// <summary>
        /// Mutable field that starts empty; entries added through Current are visible to every
        /// caller.
        /// </summary>
        public Dictionary<string, string> PaymentCodes = new Dictionary<string, string>();

        #endregion
    }
}
