/*
 * Shows a Xamarin.Forms page for changing the options of one package, chosen by its uid. The
 * constructor binds the page to a new view model and styles the app's main navigation bar. Each
 * time the page appears, the view model's data fetch is handed to its first-appearance helper.
 */
using System;
using Pelrevel.CellSelectors;
using Pelrevel.Controls;
using Pelrevel.ResX;
using Pelrevel.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Views
{ 
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ChangeOptionsPage : ContentPage
	{
        ChangeOptionsViewModel _viewModel;

        public ChangeOptionsPage(long packageUid)
		{
            InitializeComponent();
            // The view model gets this page's Navigation and the package uid, so it can load that
            // package and navigate.
            _viewModel = new ChangeOptionsViewModel(Navigation, packageUid);
            BindingContext = _viewModel;

            NavigationPage.SetHasNavigationBar(this, true);
            Title = AppResources.ChangeOptions;
            // Only iOS gets the bar background colour; the text colour below is set on every
            // platform. Both casts need the app's MainPage to be a NavigationPage.
            if(Device.RuntimePlatform == Device.iOS)
            {
                ((NavigationPage)Application.Current.MainPage).BarBackgroundColor = (Color)Application.Current.Resources["CompanyPrimaryColour"];
            }
            ((NavigationPage)Application.Current.MainPage).BarTextColor = (Color)Application.Current.Resources["Light"];
   
        }

        protected async override void OnAppearing()
        {
            // FetchAllData is passed as a delegate, not called, so DoOnFirstAppearanceAsync
            // decides whether it runs.
            await _viewModel.DoOnFirstAppearanceAsync(_viewModel.FetchAllData);
        }
	}
}
