using System;
using Pelrevel.ResX;
using Pelrevel.ViewModels;
using pelrevel.mobile;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Views
{
    // Learn more about making custom code visible in the Xamarin.Forms previewer
    // by visiting https://aka.ms/xamarinforms-previewer
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewPackagesPage : ContentPage
    {
        ViewPackagesViewModel _viewModel;

        public ViewPackagesPage(long packageOrServiceUid)
        {
            InitializeComponent();

            // Set the view model
            _viewModel = new ViewPackagesViewModel(Navigation, packageOrServiceUid);
            BindingContext = _viewModel;

            SetupActionBar();
        }

        public void SetupActionBar()
        {
            NavigationPage.SetHasNavigationBar(this, true);

            Title = AppResources.PackageDetails;
        }

        /// <summary>
        /// Runs on every appearance, so data is refetched each time the page is shown again, not
        /// only on first push.
        /// </summary>
        protected override async void OnAppearing()
        {
            // Fetch the data
            await _viewModel.FetchAllData();

            // Go back if there is no data found to display
            if (_viewModel.Items1.Count == 0)
            {
                // Display the error
                DependencyService.Get<IDisplayMessage>(DependencyFetchTarget.GlobalInstance).ShowToastMessage(AppResources.PackageDetailsNotFound, pelrevel.mobile.Message.MessageType.Info);

                // Popping from OnAppearing runs after the toast is shown, so the notice stays
                // visible on the previous page. The await is needed because async void swallows
                // nothing here: a failed pop throws on the UI thread.
                await Navigation.PopAsync();
            }
        }
    }
}
