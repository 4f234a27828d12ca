/*
 * Reads the entered user name and password and signs in on a background thread while the button
 * shows a busy state. It then either goes on through LoginViewModel.GoHomeAfterSignIn or shows an
 * alert chosen from the result.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using pelrevel.mobile;
using pelrevel.mobile.BusinessLayer;
using Pelrevel.ResX;
using Pelrevel.ViewModels;

namespace Pelrevel.Views
{
    /// <summary>
    /// User name and password sign-in, used when Keycloak sign-in is off.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPageStyle2 : ContentPage
    {
        public LoginPageStyle2()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            // The sign-up button shows only when the setting is exactly "Y".
            SignUpButton.IsVisible = CoreSettings.Current.ShowSignUpLink.Equals("Y");
        }

        private async void LoginButton_Clicked(object sender, EventArgs e)
        {
            string username = UsernameEntry.Text;
            string password = PasswordEntry.Text;
            // If either field is null or empty, the incorrect-login alert shows and no call is
            // made.
            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
            {
                ShowFailure(AppResources.IncorrectLogin);
                return;
            }

            SetBusy(true);
            // Stays null when LoginManager.Login throws ApiCallFailedException, which the check
            // below reports as the server being down.
            LoginManager.LoginResult result = null;
            try
            {
                result = await Task.Run(() => LoginManager.Login(username, password));
            }
            catch (ApiCallFailedException)
            {
            }
            // Runs before the result is examined, so the button is usable again behind any alert.
            SetBusy(false);

            if (result == null)
                ShowFailure(AppResources.ServerDown);
            else if (result.StatusCode == 200)
                LoginViewModel.GoHomeAfterSignIn(username);
            else
                ShowFailure(LoginViewModel.GetLoginFailureMessage(result.StatusCode));
        }

        private void SetBusy(bool busy)
        {
            BusyIndicator.IsVisible = BusyIndicator.IsRunning = busy;
            // Disabling the button keeps a second tap from starting another sign-in while one is
            // running.
            LoginButton.IsEnabled = !busy;
            LoginButton.Text = busy ? AppResources.LoggingIn : AppResources.Login;
        }

        private static void ShowFailure(string message)
        {
            DependencyService.Get<IDisplayMessage>().ShowAlertMessage(AppResources.SignInFailed, message);
        }

        private void ForgottenPassword_Clicked(object sender, EventArgs e)
        {
            // Opens the configured URL outside the app.
            Launcher.OpenAsync(new Uri(CoreSettings.Current.ForgottenPasswordUrl));
        }

        private void SignUp_Clicked(object sender, EventArgs e)
        {
            Launcher.OpenAsync(new Uri(CoreSettings.Current.SignUpUrl));
        }
    }
}
