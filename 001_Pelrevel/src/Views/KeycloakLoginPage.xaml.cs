/*
 * Code-behind for a login page that creates a LoginViewModel from the page's Navigation, binds it,
 * hides the navigation bar and sets the status bar color on each appearance. When built after a
 * biometric cancel, it runs the view model's landing-page sign-in command at once. A button click
 * reloads webAuth and clears IsLoginErrorLayout.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;
using Pelrevel.Helpers;
using Pelrevel.ViewModels;

namespace Pelrevel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class KeycloakLoginPage : ContentPage
    {
        public LoginViewModel loginViewModel;
        public KeycloakLoginPage(bool isBiometricCancel = false)
        {
            InitializeComponent();
            loginViewModel = new LoginViewModel(Navigation);
            BindingContext = loginViewModel;
            NavigationPage.SetHasNavigationBar(this, false);
            if (isBiometricCancel)
            {
                // This runs inside the constructor, after BindingContext is set, so the command
                // acts on the view model already bound to the page.
                loginViewModel.LandingPageSignInCommand.Execute(null);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            StatusBarEffectHelper.SetStatusBarColor(this);
        }

        private void CustomButton_Clicked(object sender, EventArgs e)
        {
            // Reload comes before the flag is cleared, so webAuth is already reloading when
            // IsLoginErrorLayout becomes false.
            webAuth.Reload();
            loginViewModel.IsLoginErrorLayout = false;
        }
    }
}
