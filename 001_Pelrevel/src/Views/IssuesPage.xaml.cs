/*
 * Shows issues, optionally for one service item, through an IssuesViewModel that is bound to both
 * the page and its tabbed list. Data loads from the view model each time the page appears, not at
 * construction.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Pelrevel.ViewModels;

namespace Pelrevel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IssuesPage : ContentPage
    {

        private IssuesViewModel _viewModel;


        public IssuesPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, true);
            _viewModel = new IssuesViewModel(Navigation);
            SetUpIssuesPage();
        }

        public IssuesPage(pelrevel.mobile.BusinessLayer.ServiceItem service)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, true);
            _viewModel = new IssuesViewModel(Navigation, service);
            SetUpIssuesPage();
        }

        /// <summary>
        /// Reads _viewModel, so both constructors call it only after assigning the view model.
        /// </summary>
        public void SetUpIssuesPage()
        {
            this.Title = ResX.AppResources.Issues;
            BindingContext = _viewModel;
            IssuesTabbedLists.BindingContext = _viewModel;
            IssuesTabbedLists.Create(_viewModel.TabbedFrame);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, so returning to the page reloads the data.
            await _viewModel.FetchAllData();
        }


    }
}
