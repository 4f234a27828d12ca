/*
 * Builds a page that binds a BalanceViewModel, made from this page's Navigation and the given
 * balance and service items, then shows the view model's "Invalid Amount" messages as alerts and
 * titles the navigation bar.
 */
using Pelrevel.Controls;
using Pelrevel.ResX;
using Pelrevel.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BalanceviewPage : CustomContentPage
    {
        public BalanceviewPage(pelrevel.mobile.BusinessLayer.BalanceItem balanceItem, pelrevel.mobile.BusinessLayer.ServiceItem serviceItem)
        {
            InitializeComponent();

            BindingContext = new BalanceViewModel(Navigation, balanceItem, serviceItem);

            // The handler runs for a message with this key from any BalanceViewModel, not only
            // this page's own.
            MessagingCenter.Subscribe<BalanceViewModel, string>(this, "Invalid Amount",
                (sender, arg) =>
                {
				    // The alert is marshalled to the main thread because the message may be sent
				    // from another thread.
				    Device.BeginInvokeOnMainThread(async () => { await DisplayAlert(AppResources.SpendLimitFailure, arg, AppResources.Okay); });
                });

            SetupActionBar();
        }

        public void SetupActionBar()
        {
            NavigationPage.SetHasNavigationBar(this, true);
            Title = AppResources.BalanceDetails;
        }
    }
}
