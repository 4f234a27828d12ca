using Pelrevel.Controls;
using Pelrevel.ViewModels;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddGiftingToBooster : CustomContentPage
    {
        AddGiftingViewModel _model;

        public AddGiftingToBooster(OverviewViewModel overviewViewModel, pelrevel.mobile.BusinessLayer.ServiceItem donorService)
        {
            InitializeComponent();

            _model = new AddGiftingViewModel(Navigation, overviewViewModel, donorService);
            BindingContext = _model;

            SetupActionBar();
        }

        public void SetupActionBar()
        {
            NavigationPage.SetHasNavigationBar(this, true);

            Title = ResX.AppResources.AddGiftTitle;
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, so data is fetched again after returning from another
            // page. Nothing awaits this async void method.
            await _model.FetchAllData();
        }

        protected override void OnDisappearing()
        {
            // When the Done button is showing and the page is still on the navigation stack, leaving
            // the page also pops it off the stack, and base handling is skipped in that case.
            if (_model.IsBackVisible && Navigation.NavigationStack.Contains(this))
            {
                Navigation.PopAsync();
            }
            else
            {
                base.OnDisappearing();
            }
        }
    }
}
