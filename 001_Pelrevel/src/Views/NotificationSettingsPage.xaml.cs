/*
 * Shows notification settings: the constructor binds the page to a view model built from the app's
 * notifications manager, and each appearance asks that view model to fetch its data.
 */
using Pelrevel.Controls;
using Pelrevel.ResX;
using Pelrevel.ViewModels;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationSettingsPage : CustomContentPage
    {
        public NotificationSettingsViewModel _viewModel;

        public NotificationSettingsPage() 
        {
            try
            {
                InitializeComponent();
                _viewModel = new NotificationSettingsViewModel(App.CurrentApp.NotificationsManager);
                // Set after the view model exists, so the XAML bindings resolve against it.
                BindingContext = _viewModel;
                SetupActionBar();
            }
            catch (Exception) 
            {
            }
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance, so returning to the page reloads the data.
            await _viewModel.FetchAllData();
        }

        public void SetupActionBar() 
        {
            NavigationPage.SetHasNavigationBar(this, true);
            Title = AppResources.NotificationSettings;
        }
    }
}
