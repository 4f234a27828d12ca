using System.Threading.Tasks;
using Xamarin.Forms;
using pelrevel.mobile;
using pelrevel.mobile.BusinessLayer;
using Pelrevel.Helpers;
using Pelrevel.ResX;
using Pelrevel.Views;

namespace Pelrevel.ViewModels
{
    /// <summary>
    /// Keycloak sign-in for KeycloakLoginPage: the landing view's button loads the Keycloak form in
    /// the web view; when the form sends the web view to the redirect URI with the code, the code
    /// is exchanged for an access token and the self-care sign-in runs with it.
    /// </summary>
    public class LoginViewModel : BaseViewModel
    {
        public LoginViewModel(INavigation navigation)
        {
            LandingPageSignInCommand = new Command(() =>
            {
                IsLoading = true;
                LoginAuthUrl = LoginManager.CreateLoginAuthUrl();
            });
            NavigatingWebViewCommand = new Command<WebNavigatingEventArgs>(OnNavigating);
            NavigatedWebViewCommand = new Command<WebNavigatedEventArgs>(OnNavigated);
        }

        public Command LandingPageSignInCommand { get; }
        public Command<WebNavigatingEventArgs> NavigatingWebViewCommand { get; }
        public Command<WebNavigatedEventArgs> NavigatedWebViewCommand { get; }

        private WebViewSource loginAuthUrl;
        public WebViewSource LoginAuthUrl
        {
            get { return loginAuthUrl; }
            set { loginAuthUrl = value; OnPropertyChanged(nameof(LoginAuthUrl)); }
        }

        private bool isLoginErrorLayout;
        public bool IsLoginErrorLayout
        {
            get { return isLoginErrorLayout; }
            set { isLoginErrorLayout = value; OnPropertyChanged(nameof(IsLoginErrorLayout)); }
        }

        private bool isCustomLandingControl = true;
        public bool IsCustomLandingControl
        {
            get { return isCustomLandingControl; }
            set { isCustomLandingControl = value; OnPropertyChanged(nameof(IsCustomLandingControl)); }
        }

        private bool isLoading;
        public bool IsLoading
        {
            get { return isLoading; }
            set { isLoading = value; OnPropertyChanged(nameof(IsLoading)); }
        }

        /// <summary>
        /// The landing button's text (the page binds the button text to it).
        /// </summary>
        public string LoginButtonTextColour => AppResources.Login;

        /// <summary>
        /// The first page loaded uncovers the web view; a page that does not load shows the error
        /// layout, whose Retry reloads it.
        /// </summary>
        private void OnNavigated(WebNavigatedEventArgs e)
        {
            if (e.Result == WebNavigationResult.Cancel)
                return;
            IsLoading = false;
            IsCustomLandingControl = false;
            IsLoginErrorLayout = e.Result == WebNavigationResult.Failure;
        }

        /// <summary>
        /// Only the redirect URI is handled; every other address (the form, a wrong password shown
        /// again) loads as usual.
        /// </summary>
        private async void OnNavigating(WebNavigatingEventArgs e)
        {
            if (!e.Url.StartsWith(CoreSettings.Current.KeycloakRedirectUrl.TrimEnd('*')))
                return;
            e.Cancel = true;
            IsBusy = true;
            string accessToken = await LoginManager.GetAccessToken(e.Url);
            if (accessToken == null)
            {
                IsBusy = false;
                return;
            }
            string username = SecureStorageHelper.GetAsString(Constants.KeycloakUserName);
            LoginManager.LoginResult result;
            try
            {
                result = await Task.Run(() => LoginManager.Login(username, accessToken));
            }
            catch (ApiCallFailedException)
            {
                IsBusy = false;
                IsLoginErrorLayout = true;
                return;
            }
            IsBusy = false;
            if (result.StatusCode == 200)
                GoHomeAfterSignIn(username);
            else
                DependencyService.Get<IDisplayMessage>().ShowAlertMessage(AppResources.SignInFailed, GetLoginFailureMessage(result.StatusCode));
        }

        /// <summary>
        /// The message for a failed LoginManager.Login status.
        /// </summary>
        public static string GetLoginFailureMessage(int statusCode)
        {
            switch (statusCode)
            {
                case 460: return AppResources.IncorrectLogin;
                case 461: return AppResources.BlockedUser;
                case 462: return AppResources.LoginFailedForNoServices;
                default: return AppResources.LoginFailed;
            }
        }

        /// <summary>
        /// After a successful sign-in: notifications for the user, then the fingerprint offer when
        /// the device has fingerprint sign-in and it is not yet enabled, else the home page.
        /// </summary>
        public static void GoHomeAfterSignIn(string username)
        {
            SecureStorageHelper.Set(Constants.IsUserLoggedOut, "false");
            App.CurrentApp.NotificationsManager.Enable(username, BusinessManager.GetPersonalDetails());
            if (CoreSettings.Current.FuncSwitchBiometricOnOff.Equals("On") && SecureStorageHelper.GetAsBool(Constants.BiometricAvailable)
                && !SecureStorageHelper.GetAsBool(Constants.BiometricEnable))
            {
                SecureStorageHelper.Set(Constants.FirstTimeLogin, "true");
                Application.Current.MainPage = new NavigationPage(new LoginWithBiometric());
            }
            else
            {
                App.GoToHomePage();
            }
        }
    }
}
