/*
 * Binds this page to a new account-details view model and, on each appearance, hands data loading
 * to it, or shows a toast when no auth service is active.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Pelrevel.ViewModels;
using Pelrevel.ResX;

namespace Pelrevel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccountDetailsPage : Pelrevel.Controls.CustomContentPage
    {
        
        private AccountDetailsViewModel _viewModel;

        public AccountDetailsPage()
        {
            InitializeComponent();

            // One view model per page instance, so its state carries across later appearances.
            _viewModel = new AccountDetailsViewModel();
            BindingContext = _viewModel;

            SetupActionBar();
        }

        public void SetupActionBar()
        {
            NavigationPage.SetHasNavigationBar(this, true);
            Title = AppResources.YourDetails;
        }

        protected override async void OnAppearing()
        {
            if(!App.IsAuthServiceEmpty)
            {
                // The base handler runs only on this branch; the toast branch skips it.
                base.OnAppearing();

                await _viewModel.DoOnFirstAppearanceAsync(_viewModel.FetchAllData);
            }
            else
            {
                pelrevel.mobile.BusinessLayer.Helper.ShowToastMassage(AppResources.NoActiveService);
            }
        }
    }
}
