/*
 * Starts the mobile app, picks the root page to show, and keeps that choice current across sleep,
 * resume, notifications and forced updates. The constructor sets up logging, SQLite, App Center,
 * the database tables and notifications. It then routes to the biometric login page, the
 * stored-login path or the login page. Each GoTo* method replaces Application.MainPage with a new
 * NavigationPage. GoToHomePage records the tabbed page it built, while the login and update routes
 * clear it. That recorded page, the sleeping flag and the parked navigationData together decide
 * whether a tapped notification navigates at once or waits for the next home page or resume.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using pelrevel.mobile;
using pelrevel.mobile.BusinessLayer;
using pelrevel.mobile.Web;
using Pelrevel.BusinessLayer;
using Pelrevel.Helpers;
using Pelrevel.Services.BiometricAuthentication;
using Pelrevel.Services.Notifications;
using Pelrevel.Views;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using SelfServicePCL.DataLayer;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Application = Xamarin.Forms.Application;

namespace Pelrevel
{
    public partial class App : Application
    {
        public static bool IsAuthServiceEmpty = false;
        /// <summary>
        /// Set to true by ServiceOnlyPopulationStrategy and back to false by
        /// DefaultPopulationStrategy each time they build tabs.
        /// </summary>
        public static bool IsAccountServiceLevelAccessOnly = false;

        public static string IOSDefaultFont = CoreSettings.Current.DefaultFontFileNoExt;        
        /// <summary>
        /// Falls back to "ttf" when the setting is null or empty, which CoreSettings returns, so
        /// the extension here is ttf.
        /// </summary>
        public static string FontFileExt = string.IsNullOrEmpty(CoreSettings.Current.FontFileExt) ? "ttf" : CoreSettings.Current.FontFileExt;
        /// <summary>
        /// Android font reference in the form file.ext#name, e.g. file "F" and name "N" give
        /// "F.ttf#N", and empty when no font file is set. It reads FontFileExt, so it must stay
        /// declared after it because static initialisers run in textual order.
        /// </summary>
        public static string AndroidDefaultFont = string.IsNullOrEmpty(CoreSettings.Current.DefaultFontFileNoExt) ? "" : CoreSettings.Current.DefaultFontFileNoExt + "." + FontFileExt + "#" + CoreSettings.Current.DefaultFontName;
        /// <summary>
        /// Exact, case-sensitive match, so "on" or "ON" would turn the walkthrough off. It is read
        /// once when the type initialises, not on each navigation.
        /// </summary>
        public static bool WalkthroughEnabled = "On".Equals(CoreSettings.Current.FuncSwitchWalkthroughOnOff);
        public static bool IsAccountPrepaid = false;

        /// <summary>
        /// Font sizes for views built in code, equal to the matching *Size resources in App.xaml.
        /// ExtraSmall and Small have no resource of their own: Small equals MidMediumSize.
        /// </summary>
        public static double ExtraLittleFontSize = 10;
        public static double ExtraSmallFontSize = 11;
        public static double LittleFontSize = 12;
        public static double SmallFontSize = 14;
        public static double MediumFontSize = 16;
        public static double LargeFontSize = 18;

        /// <summary>
        /// Set only by GoToHomePage and nulled by the login and update routes. OnResume and
        /// HandleNotificationOpened treat a non-null value as a live home screen.
        /// </summary>
        private PelrevelTabbedPage pelrevelTabbedPage;
        /// <summary>
        /// Created once in the constructor and reused by every GoToUpdatePage call.
        /// </summary>
        private static PromtUpdatePage promptUpdatePage;
        /// <summary>
        /// Payload of a notification opened while no home screen was ready or the app was asleep.
        /// It is handed to the next tabbed page or resume refresh and then cleared, so it is used
        /// once. A newer notification overwrites one that has not been used yet.
        /// </summary>
        private IDictionary<string, object> navigationData = null;
        /// <summary>
        /// True between OnSleep and the next OnStart or OnResume.
        /// </summary>
        private bool sleeping = false;

        public PelrevelTabbedPage PelrevelTabbedPageInstance => pelrevelTabbedPage;

        /// <summary>
        /// Null if Application.Current is not an App; the static GoTo methods dereference it.
        /// </summary>
        public static App CurrentApp => Current as App;

        public NotificationsManager NotificationsManager { get; } = new NotificationsManager();

        public App()
        {
            Helper.Logger.Info("PelrevelApp", "App - Initialising component");
            // Runs first so the App.xaml resources exist before any page below is created.
            InitializeComponent();

            Helper.Logger.Info("PelrevelApp", "App - Initialising SQLite");
            // Initialises the SQLite provider before the database tables are created below.
            SQLitePCL.Batteries_V2.Init();

            Helper.Logger.Info("PelrevelApp", "App - Starting App Center");
            // Builds one start string with an entry per platform, taken from CoreSettings, and
            // turns on the Analytics and Crashes services.
            AppCenter.Start($"ios={Pelrevel.CoreSettings.Current.AppCenterSecretiOS};" +
                $"uwp={{UWP Not Used}};" +
                $"android={Pelrevel.CoreSettings.Current.AppCenterSecretDroid}",
                typeof(Analytics), typeof(Crashes));

            Helper.Logger.Info("PelrevelApp", "App - Enabling App Center async crash reporting");
            Crashes.SetEnabledAsync(true);

            Helper.Logger.Info("PelrevelApp", "App - Initialising Helper");
            Helper.Init();

            Helper.Logger.Info("PelrevelApp", "App - Create All Tables");
            DatabaseLayer.CreateAllTables();

            Helper.Logger.Info("PelrevelApp", "App - Initialising Notifications");
            // Registers HandleNotificationOpened as the tap handler before CheckIfStoredLogin
            // calls Enable on the same manager.
            NotificationsManager.Init(HandleNotificationOpened);

            Helper.Logger.Info("PelrevelApp", "App - Creating prompt update page");
            // Created before routing and before the subscription below, so GoToUpdatePage has a
            // page to wrap.
            promptUpdatePage = new PromtUpdatePage();
            ResetServiceListOffset();
            Helper.Logger.Info("PelrevelApp", "App - Checking for stored login");
            if (CheckIfStoredLogin())
            {
                if ((Device.RuntimePlatform == Device.iOS) && true)
                {
                    Helper.Logger.Info("PelrevelApp", $"App - Checking for biometric is available on iOS");
                    // Refreshes the stored BiometricAvailable flag on iOS only; the decision below
                    // reads other keys.
                    DependencyService.Get<IBiometricAuthentication>().CheckBiometricAvailability();
                    Helper.Logger.Info("PelrevelApp", $"App -biometric is available-{SecureStorageHelper.GetAsBool(Constants.BiometricAvailable)}");
                }

                // Reads the BiometricEnable setting, not the availability flag logged above.
                bool isBiometricAvailable = SecureStorageHelper.GetAsBool(Constants.BiometricEnable);
                bool isLoggedOut = SecureStorageHelper.GetAsBool(Constants.IsUserLoggedOut);

                Helper.Logger.Info("PelrevelApp", $"App - Checking for user logged in and biometric is enable");

                // The biometric page is shown only when biometric sign-in is enabled, the user is
                // flagged as logged out and the switch is exactly "On". Any other combination
                // tries the stored login directly.
                if (isBiometricAvailable & isLoggedOut && CoreSettings.Current.FuncSwitchBiometricOnOff.Equals("On"))
                {
                    Helper.Logger.Info("PelrevelApp", "App - Going to Login with biometric page");
                    Current.MainPage = new NavigationPage(new LoginWithBiometric());
                }
                else
                {
                    LoginWithStoredLogin();
                }

            }
            else
            {
                Helper.Logger.Info("PelrevelApp", "App - Going to Login page");
                GoToLoginPage();
            }

            Helper.Logger.Info("PelrevelApp", "App - Subscribing to App No Longer Supported message");
            // A RestService message under this key sends the user to the update page from
            // whichever screen is showing.
            MessagingCenter.Subscribe<RestService, string>(this, "AppNoLongerSupported", (sender, arg) =>
            {
                if (!(Current.MainPage is PromtUpdatePage))
                    GoToUpdatePage();
            });
        }

        /// <summary>
        /// Reports whether login details are stored. As a side effect it re-enables notifications
        /// for that user with their personal details, and OnResume relies on that as well.
        /// </summary>
        private bool CheckIfStoredLogin()
        {
            LoginDetails details = BusinessManager.GetLoginDetails();
            if (details != null)
            {
                PersonalDetails personalDetails = BusinessManager.GetPersonalDetails();
                NotificationsManager.Enable(details.Username, personalDetails);
            }

            bool storedLoginResult = details != null;

            Helper.Logger.Info("PelrevelApp", "App - CheckIfStoredLogin ends : " + storedLoginResult);

            return storedLoginResult;
        }

        /// <summary>
        /// Returns true when no version details are stored, or when both the platform version name
        /// and the CoreSettings release number equal the stored ones. For example, a stored release
        /// of 1.0 against a build of 1.1 returns false.
        /// </summary>
        public static bool VersionChecks()
        {
            var storedVersionDetails = BusinessManager.GetStoredVersionDetails();
            if (storedVersionDetails != null)
            {
                var versionManager = DependencyService.Get<VersionManager>();
                if (!storedVersionDetails.StoreVersion.Equals(versionManager.GetVersionName()) ||
                   !storedVersionDetails.ReleaseVersion.Equals(CoreSettings.Current.ReleaseNumber))
                {
                    Helper.Logger.Info("PelrevelApp", "App - Version has changed from " + storedVersionDetails.StoreVersion + "/" + storedVersionDetails.ReleaseVersion + " to " + versionManager.GetVersionName() + "/" + CoreSettings.Current.ReleaseNumber);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Goes home directly when the versions match. After a version change it first refreshes
        /// the token and reloads configuration and personal details, then goes home.
        /// </summary>
        public void LoginWithStoredLogin()
        {
            Helper.Logger.Info("PelrevelApp", "App - Doing startup version checks");
            var versionsMatch = VersionChecks();
            if (versionsMatch)
            {
                Helper.Logger.Info("PelrevelApp", "App - Going to Home Page #1");
                GoToHomePage();
            }
            else
            {
                bool success = false;
                try
                {
                    Helper.Logger.Info("PelrevelApp", "App - Updating token as app version has changed");
                    // Only an HTTP 200 status counts as success; any other status leads to the
                    // login page.
                    success = BusinessManager.UpdateToken().statusCode == (int)HttpStatusCode.OK;
                }
                catch (ApiCallFailedException e)
                {
                    Helper.Logger.Info("PelrevelApp", "App - Failure updating token after version change - going to home page anyway: " + e.Message);
                    // An API failure is treated as success, so the user still reaches the home
                    // page. Exception types other than ApiCallFailedException propagate to the
                    // caller.
                    success = true;
                }

                if (success)
                {
                    Helper.Logger.Info("PelrevelApp", "App - Getting configuration");
                    // Reloads configuration and personal details before the home page is built.
                    BusinessManager.GetConfig(true);
                    Helper.Logger.Info("PelrevelApp", "App - Getting user details");
                    BusinessManager.GetPersonalDetails();
                    Helper.Logger.Info("PelrevelApp", "App - Going to Home Page #2");
                    GoToHomePage();
                }
                else
                {
                    Helper.Logger.Info("PelrevelApp", "App - Unable to update token so going to login page");
                    GoToLoginPage();
                }
            }
        }

        /// <summary>
        /// Disables notifications, replaces the root with a login page and clears the tab page, so
        /// resume and notification handling treat the user as logged out. isBiometricCancel reaches
        /// only the Keycloak login page.
        /// </summary>
        public static void GoToLoginPage(bool isBiometricCancel = false)
        {

            CurrentApp.NotificationsManager.Disable();

            // Do this before creating login page to avoid creating two NavigationPages
            if (WalkthroughEnabled)
            {
                Helper.Logger.Info("PelrevelApp", "App - Checking for MasterWalkthroughPage");
                // Only a walkthrough page at the bottom of the current navigation stack is
                // emptied; any other root is replaced as is.
                if (((Current.MainPage as NavigationPage)?.Navigation.NavigationStack.FirstOrDefault() as MasterWalkthroughPage) is MasterWalkthroughPage mwp)
                {
                    Helper.Logger.Info("PelrevelApp", "App - Removing children from MasterWalkthroughPage");
                    mwp.RemoveAllChildrenFromPage();
                }
            }

            Helper.Logger.Info("PelrevelApp", "App - Creating new Navigation + Login Page");
            if (LoginManager.keyCloackAuthEnabled)
            {
                Current.MainPage = new NavigationPage(new KeycloakLoginPage(isBiometricCancel));
            }
            else
            {
                Current.MainPage = new NavigationPage(new LoginPageStyle2());
            }
            CurrentApp.pelrevelTabbedPage = null;
        }

        /// <summary>
        /// Builds the tabbed page with any parked notification payload so it can open that content,
        /// then wraps it in MainPage. When the walkthrough is on, it also wraps it in
        /// MasterWalkthroughPage. An exception while building the pages is logged and swallowed,
        /// leaving the previous root and tab page in place.
        /// </summary>
        public static void GoToHomePage()
        {
            try
            {
                PelrevelTabbedPage tabbedPage = new PelrevelTabbedPage(CurrentApp.navigationData);
                MainPage homePage = new MainPage(tabbedPage);

                if (WalkthroughEnabled)
                {
                    Helper.Logger.Info("PelrevelApp", "App - Creating new Navigation + Master Walkthrough Page");
                    Current.MainPage = new NavigationPage(new MasterWalkthroughPage(homePage));
                }
                else
                {
                    Helper.Logger.Info("PelrevelApp", "App - Creating new Navigation + Main Page");
                    Current.MainPage = new NavigationPage(homePage);
                }

                CurrentApp.pelrevelTabbedPage = tabbedPage;
                // Cleared only after the new page is recorded, so the payload is used once.
                CurrentApp.navigationData = null;
            }
            catch (Exception e)
            {
                Helper.Logger.Info("PelrevelApp", "App-error-GoToHomepage" + e?.ToString());
            }
        }

        public static void GoToUpdatePage()
        {
            Helper.Logger.Info("PelrevelApp", "App - Creating new Navigation Page for Prompt Update Page");
            Current.MainPage = new NavigationPage(promptUpdatePage);
            CurrentApp.pelrevelTabbedPage = null;
        }

        /// <summary>
        /// Unlike the constructor, this checks the BiometricAvailable flag. When that flag is false
        /// or the switch is not "On", the current root stays unchanged.
        /// </summary>
        public static void GoToBiometricPage()
        {
            bool isBiometricAvailable = SecureStorageHelper.GetAsBool(Constants.BiometricAvailable);

            Helper.Logger.Info("PelrevelApp", $"App - Checking for user logged in and biometric is enable");

            if (isBiometricAvailable && CoreSettings.Current.FuncSwitchBiometricOnOff.Equals("On"))
            {
                Helper.Logger.Info("PelrevelApp", "App - Going to Login with biometric page");
                Current.MainPage = new NavigationPage(new LoginWithBiometric());
            }
        }

        /// <summary>
        /// Sets the paging values held in Constants back to offset 0 with a limit of 5; called
        /// during startup.
        /// </summary>
        public static void ResetServiceListOffset()
        {
            Constants.count = 0;
            Constants.offset = 0;
            Constants.limit = 5;
        }

        protected override void OnStart()
        {
            Helper.Logger.Info("PelrevelApp", "App - OnStart");
            sleeping = false;
        }

        protected override void OnSleep()
        {
            Helper.Logger.Info("PelrevelApp", "App - OnSleep");
            sleeping = true;
            // Handle when your app sleeps
        }

        /// <summary>
        /// As an async void method, every failure must be handled here, and a failed tab refresh
        /// falls back to the login page. Without both a stored login and a live tab page, the login
        /// page opens with isBiometricCancel set.
        /// </summary>
        protected override async void OnResume()
        {
            Helper.Logger.Info("PelrevelApp", "App - OnResume");
            sleeping = false;
            // Handle when your app resumes
            if (CheckIfStoredLogin() && PelrevelTabbedPageInstance != null)
            {
                Helper.Logger.Info("PelrevelApp", "App - Logged in and tab page available so doing resume actions");
                try
                {
                    // Passes any payload parked while the app was asleep, then clears it.
                    await PelrevelTabbedPageInstance.AllowRefreshTabs(navigationData);
                    navigationData = null;
                }
                catch (Exception)
                {
                    Helper.Logger.Info("PelrevelApp", "App - Going to Login page");
                    GoToLoginPage();
                }
            }
            else
            {
                Helper.Logger.Info("PelrevelApp", "App - Going to Login page when tabbed instance is null");
                GoToLoginPage(true);
            }
        }

        /// <summary>
        /// Navigates straight to the notification's content on the main thread only when a home
        /// screen exists and the app is awake. Otherwise it parks the payload for GoToHomePage or
        /// OnResume.
        /// </summary>
        private void HandleNotificationOpened(bool appHasFocus, IDictionary<string, object> data)
        {
            if (PelrevelTabbedPageInstance != null && !sleeping)
            {
                Device.BeginInvokeOnMainThread(async () => await PelrevelTabbedPageInstance.NavigateToSpecificContent(data));
            }
            else
            {
                navigationData = data;
            }
        }
    }
}
