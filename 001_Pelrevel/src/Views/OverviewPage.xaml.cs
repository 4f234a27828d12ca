using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using pelrevel.mobile;
using pelrevel.mobile.BusinessLayer;
using pelrevel.mobile.BusinessLayer.Model;
using Pelrevel.Controls;
using Pelrevel.Models;
using Pelrevel.ResX;
using Pelrevel.ViewModels;

namespace Pelrevel.Views
{
    /// <summary>
    /// The overview tab: the primary service's balance carousel, title and number, renewal text,
    /// amount owed, banners and the configured advert.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OverviewPage : ContentPage, IRefreshablePage, IWalkthroughPage
    {
        private readonly OverviewViewModel _viewModel;

        public OverviewPage()
        {
            InitializeComponent();
            // The bill summary belongs to accounts that get bills: not service-only, not all prepaid.
            bool billSummaryEnabled = !BusinessManager.GetAuth().Token.ServiceAccessOnly && !BusinessManager.GetPersonalDetails().Prepay;
            BillSummarySection.IsVisible = billSummaryEnabled;
            _viewModel = new OverviewViewModel(Navigation, billSummaryEnabled);
            BindingContext = _viewModel;
        }

        public async Task RefreshPage(string contentId = null)
        {
            await LoadAsync();
        }

        public void AllowRefresh(string contentId = null)
        {
            _viewModel.FirstAppearanceFlag = true;
        }

        public void RefreshTitleData()
        {
            TitleBar.RefreshTitleData();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                await _viewModel.DoOnFirstAppearanceAsync(LoadAsync);
            }
            catch (ApiCallFailedException)
            {
                // Nothing stored and no answer: the page stops being busy and loads again when it next appears.
                _viewModel.IsBusy = false;
            }
        }

        private async Task LoadAsync()
        {
            await _viewModel.FetchAllData();
            await ShowAdvertAsync();
            if (CoreSettings.Current.ShowMoreAppsBannerImageYN.Equals("Y"))
            {
                await Task.Run(() => _viewModel.FetchPromotedApp());
            }
        }

        /// <summary>
        /// Shows the next of the config's adverts; StateInformation keeps the position between loads.
        /// </summary>
        private async Task ShowAdvertAsync()
        {
            List<Advert> adverts = await Task.Run(() => BusinessManager.GetConfig().Adverts);
            if (adverts == null || adverts.Count == 0)
            {
                return;
            }
            Advert advert = adverts[StateInformation.Instance.CurrentAdvert % adverts.Count];
            StateInformation.Instance.CurrentAdvert++;
            _viewModel.AdvertUrl = advert.Url;
            AdvertImage.Source = advert.Image;
            AdvertImage.IsVisible = true;
        }

        private void BalanceGroupPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            _viewModel.BalanceGroupIndexChanged();
        }

        /// <summary>
        /// The overview's stops in the walkthrough; the walkthrough skips views that are hidden.
        /// </summary>
        public List<object> GetWalkthroughItems()
        {
            var items = new List<object>
            {
                new WalkthroughItem(AppResources.CarouselItem, AppResources.CarouselItemDescr, Carousel, WalkthroughHandler.MarginTypes.Default),
                new WalkthroughItem(AppResources.BalanceGroupPicker, AppResources.BalanceGroupPickerDescr, BalanceGroupPicker, WalkthroughHandler.MarginTypes.Default)
            };
            if (_viewModel.AccessNoClicked != null)
            {
                items.Add(new WalkthroughItem(AppResources.SwitchService, AppResources.SwitchServiceDescr, Identifier, WalkthroughHandler.MarginTypes.Default));
            }
            if (_viewModel.ProductNameClicked != null)
            {
                items.Add(new WalkthroughItem(AppResources.ViewChangeOptions, AppResources.ViewChangeOptionsDescr, ServiceTitle, WalkthroughHandler.MarginTypes.Default));
            }
            return items;
        }
    }
}
