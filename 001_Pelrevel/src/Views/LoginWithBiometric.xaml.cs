/*
 * Login page that hides its navigation bar, binds to a view model created in the constructor, and
 * each time it appears sets the view model's flags and starts biometric login.
 */
using Pelrevel.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginWithBiometric : ContentPage
    {
        BiometricViewModel viewModel;
        public LoginWithBiometric()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            viewModel = new BiometricViewModel();

            BindingContext = viewModel;

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            viewModel.IsUserLoggedOut = true;
            viewModel.IsFirstTimeLogin = true;            
            viewModel.IsBiometricEnable = true;
            // Both flags were set true just above, so this condition holds on every appearance.
            if (viewModel.IsUserLoggedOut && viewModel.IsBiometricEnable)
            {
                viewModel.LoginwithBiometric();
            }
        }
    }
}
