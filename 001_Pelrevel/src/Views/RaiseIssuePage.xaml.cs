/*
 * Shows a page for raising a new issue, backed by a view model built from the full service list
 * and, optionally, a preselected service. Both constructors pass the page's Navigation into the
 * view model and then run the shared setup, which binds the view model and subscribes to its
 * failure message. On appearing, the page hands the view model's FetchAllData to
 * DoOnFirstAppearanceAsync.
 */
using System;
using System.Collections.Generic;
using pelrevel.mobile.BusinessLayer;
using Pelrevel.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RaiseIssuePage : ContentPage
    {
        private RaiseIssueViewModel _viewModel;

        public RaiseIssuePage(List<ServiceItem> allServices)
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, true);

            _viewModel = new RaiseIssueViewModel(Navigation, allServices);
            SetUpRaiseIssuePage();
        }

        public RaiseIssuePage(ServiceItem service, List<ServiceItem> allServices)
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, true);

            _viewModel = new RaiseIssueViewModel(Navigation, allServices, service);
            SetUpRaiseIssuePage();
        }

        public void SetUpRaiseIssuePage()
        {
            Title = ResX.AppResources.NewIssue;

            BindingContext = _viewModel;

            // The message text arrives as arg and becomes the alert body; the subscription is
            // keyed by this exact message string and by RaiseIssueViewModel as sender.
            MessagingCenter.Subscribe<RaiseIssueViewModel, string>(this, "Raising a new Issue has failed", (sender, arg) =>
            {
                // DisplayAlert has to run on the UI thread, and the message may be sent from
                // another thread.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert(ResX.AppResources.RaiseIssueUnsuccessful, arg, ResX.AppResources.Okay);
                });
            });
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            await _viewModel.DoOnFirstAppearanceAsync(_viewModel.FetchAllData);
        }
    }
}
