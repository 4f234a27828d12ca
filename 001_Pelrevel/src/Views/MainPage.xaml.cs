/*
 * Builds the master-detail home shell: the tabbed page, wrapped in a navigation page, as the
 * detail, and a side menu whose entries depend on CoreSettings switches and the walkthrough flag.
 * Each entry carries a target string. Tapping an entry closes the menu, and the same string then
 * picks the page to push, the walkthrough restart, or sign-out. Sign-out chooses between the
 * fingerprint page, Keycloak logout and a plain logout.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using pelrevel.mobile.BusinessLayer;
using Pelrevel.Helpers;
using Pelrevel.ResX;
using MenuItem = Pelrevel.Models.MenuItem;

namespace Pelrevel.Views
{
    /// <summary>
    /// The home page: the tabbed page inside its own navigation page as the detail, and the side
    /// menu with the pages that only the menu opens, each behind its CoreSettings switch.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : MasterDetailPage
    {
        /// <summary>
        /// Menu targets that are not pages; they share the switch in MenuList_ItemTapped with the
        /// nameof page names, so they must not equal one.
        /// </summary>
        private const string Walkthrough = "Walkthrough";
        private const string Logout = "Logout";

        public MainPage(PelrevelTabbedPage tabbedPage)
        {
            InitializeComponent();
            // The detail's navigation page shows the bar with the menu button.
            NavigationPage.SetHasNavigationBar(this, false);
            Detail = new NavigationPage(tabbedPage);
            // The switches are read once, here; a later CoreSettings change shows only in a newly
            // built MainPage.
            MenuList.ItemsSource = GetMenuItems();
        }

        public void CloseSideMenu()
        {
            IsPresented = false;
        }

        private static List<MenuItem> GetMenuItems()
        {
            var items = new List<MenuItem>();
            // The order of the adds is the menu order; About and Logout are always present, and
            // Walkthrough only when App.WalkthroughEnabled.
            if (IsOn(CoreSettings.Current.FuncSwitchAccountDetailsOnOff))
                items.Add(new MenuItem { Title = AppResources.AccountDetails, Target = nameof(AccountDetailsPage) });
            if (IsOn(CoreSettings.Current.FuncSwitchNotificationsOnOff))
                items.Add(new MenuItem { Title = AppResources.NotificationSettings, IconSource = "settings.png", Target = nameof(NotificationSettingsPage) });
            if (IsOn(CoreSettings.Current.FuncSwitchIssuesOnOff))
                items.Add(new MenuItem { Title = AppResources.Issues, IconSource = "issues.png", Target = nameof(IssuesPage) });
            if (IsOn(CoreSettings.Current.FuncSwitchThirdPartyAppOnOff))
                items.Add(new MenuItem { Title = AppResources.MoreApps, Target = nameof(ThirdPartyAppPage) });
            if (IsOn(CoreSettings.Current.FuncSwitchQRGenerateOnOff))
                items.Add(new MenuItem { Title = AppResources.QRCode, Target = nameof(GenerateQRCodePage) });
            items.Add(new MenuItem { Title = AppResources.About, Target = nameof(AboutPage) });
            if (App.WalkthroughEnabled)
                items.Add(new MenuItem { Title = AppResources.StartWalkthrough, Target = Walkthrough });
            items.Add(new MenuItem { Title = AppResources.Logout, Target = Logout });
            return items;
        }

        /// <summary>
        /// Exact, case-sensitive match: "on", "ON" or null all count as off.
        /// </summary>
        private static bool IsOn(string value) => "On".Equals(value);

        private void MenuList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            CloseSideMenu();
            // A tapped item that is not a MenuItem, or whose target matches no case, does nothing
            // beyond closing the menu.
            switch ((e.Item as MenuItem)?.Target)
            {
                case nameof(AccountDetailsPage): Open(new AccountDetailsPage()); break;
                case nameof(NotificationSettingsPage): Open(new NotificationSettingsPage()); break;
                case nameof(IssuesPage): Open(new IssuesPage()); break;
                case nameof(ThirdPartyAppPage): Open(new ThirdPartyAppPage()); break;
                // GetPersonalDetails gives empty details rather than null when nothing is stored
                // or reachable, so the id lookup here does not hit a null.
                case nameof(GenerateQRCodePage): Open(new GenerateQRCodePage(BusinessManager.GetPersonalDetails().Id.ToString())); break;
                case nameof(AboutPage): Open(new AboutPage()); break;
                case Walkthrough:
                    // Acts only when the app's root is a NavigationPage whose bottom page is a
                    // MasterWalkthroughPage; otherwise the null checks make it a no-op.
                    var navigationPage = Application.Current.MainPage as NavigationPage;
                    (navigationPage?.Navigation.NavigationStack.FirstOrDefault() as MasterWalkthroughPage)?.InitializeWalkthrough(navigationPage, true);
                    break;
                case Logout: SignOut(); break;
            }
        }

        /// <summary>
        /// Pages are pushed on the detail's own navigation stack, above the tabs, not on the app's
        /// root page.
        /// </summary>
        private void Open(Page page)
        {
            (Detail as NavigationPage)?.PushAsync(page);
        }

        /// <summary>
        /// With fingerprint sign-in enabled the stored login is kept and the fingerprint page
        /// shows; otherwise the session ends, the data is cleared and the sign-in page shows.
        /// </summary>
        private static void SignOut()
        {
            // All three are needed: the user enabled fingerprint sign-in, the device offers it,
            // and the feature switch is On.
            if (SecureStorageHelper.GetAsBool(Constants.BiometricEnable) && SecureStorageHelper.GetAsBool(Constants.BiometricAvailable)
                && IsOn(CoreSettings.Current.FuncSwitchBiometricOnOff))
            {
                // The flag marks the user as signed out while the stored login stays.
                SecureStorageHelper.Set(Constants.IsUserLoggedOut, "true");
                // The fingerprint page then asks for the finger, without its offer to turn it on.
                SecureStorageHelper.Set(Constants.FirstTimeLogin, "false");
                App.GoToBiometricPage();
            }
            else if (LoginManager.keyCloackAuthEnabled)
            {
                // Keycloak sign-in ends through its own logout; any other sign-in falls to the
                // plain LoginManager logout.
                LoginManager.KeycloakLogout();
            }
            else
            {
                LoginManager.Logout();
            }
        }
    }
}
