/*
 * Hosts an AddBoosterViewModel built from a service and an optional balance, binds the page to it,
 * and turns the model's failure messages into an alert followed by leaving the page. The model's
 * data is reloaded each time the page appears.
 */
using System;
using System.Linq;
using pelrevel.mobile.BusinessLayer;
using Pelrevel.ResX;
using Pelrevel.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddBoosterToBalance : Pelrevel.Controls.CustomContentPage {
        private AddBoosterViewModel _model;

        /// <summary>
        /// The service's boosters, without a balance.
        /// </summary>
        public AddBoosterToBalance(ServiceItem service) : this(service, null) { }

        public AddBoosterToBalance(ServiceItem service, BalanceItem balance){
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, true);
            
            // The page's Navigation is handed to the model so it can move between pages itself;
            // balance is null when the one-argument constructor is used.
            _model = new AddBoosterViewModel(Navigation, service, balance);
           
            Title = _model.ViewTitle;

            BindingContext = _model;

            // Passing _model as the source means only this page's own model triggers the handler;
            // the message text becomes the alert body.
            MessagingCenter.Subscribe<AddBoosterViewModel, string>(this, "Boost Unsuccessful", (sender, arg) =>
            {
                // Marshals the alert and pop onto the main thread, whichever thread sent the
                // message.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert(AppResources.BoostUnsuccessful, arg, AppResources.Okay);
                    // Leaves the page only after the user dismisses the alert.
                    await Navigation.PopAsync();
                });
            }, _model);

            MessagingCenter.Subscribe<AddBoosterViewModel, string>(this, "TopUp Unsuccessful", (sender, arg) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert(AppResources.TopUpUnsuccessful, arg, AppResources.Okay);
                    await Navigation.PopAsync();
                });
            }, _model);
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, including a return from a page pushed on top.
            await _model.FetchAllData();
        }

        protected override void OnDisappearing(){
            base.OnDisappearing();
            // Once the Done button is showing, disappearing also pops this page if it is still on the stack.
            if(_model.IsBackVisible && Navigation.NavigationStack.Contains(this)) {
                Navigation.PopAsync();
            }
        }
    }
}
