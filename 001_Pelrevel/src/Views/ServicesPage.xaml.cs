/*
 * Hosts a list of services bound to a ServiceViewModel, which is created with this page's
 * navigation. OnAppearing hands FetchAllData to the view model's first-appearance helper, and
 * RefreshPage fetches on demand. Both can restart the animation on each service cell. Tapped
 * balance items open a detail page, appearing list items are passed to the view model's
 * LoadServices, and a background tap hides the activity selector.
 */
using Pelrevel.ViewModels;
using Pelrevel.Views.ViewCells;
using pelrevel.mobile.BusinessLayer;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Views
{
    public partial class ServicesPage : ContentPage, IRefreshablePage
    {
        private ServiceViewModel _viewModel;

        public ServicesPage()
        {
            InitializeComponent();
            _viewModel = new ServiceViewModel(Navigation);
            BindingContext = _viewModel;
        }

        public async Task RefreshPage(string contentId = null)
        {
            await (_viewModel as IRefreshableViewModel).FetchAllData();
            // Animations restart only after the awaited fetch completes.
            ServiceList.ApplyActionToAllViews(StartAnimation);
        }
        public void AllowRefresh(string contentId = null)
        {
            // Setting the flag lets the next OnAppearing run the first-appearance fetch again.
            _viewModel.FirstAppearanceFlag = true;
        }

        public void RefreshTitleData()
        {
            TitleBar.RefreshTitleData();
        }

        protected override async void OnAppearing()
        {
            // The flag is read before the call, which may change it. Animations start here only
            // when the flag was false beforehand.
            bool firstAppearance = _viewModel.FirstAppearanceFlag;
            await _viewModel.DoOnFirstAppearanceAsync(_viewModel.FetchAllData);
            if (!firstAppearance)
            {
                ServiceList.ApplyActionToAllViews(StartAnimation);
            }
        }

        private static void StartAnimation(Cell cell)
        {
            (cell as ServiceViewCell)?.StartAnimation();
        }

        public void BalanceItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Items without a parent service are ignored, since the detail page takes both.
            if (e.Item is BalanceItem tappedBalanceItem && tappedBalanceItem.ParentServiceItem != null)
            {
                Navigation.PushAsync(new BalanceviewPage(tappedBalanceItem, tappedBalanceItem.ParentServiceItem));
            }
        }

        private void ServiceList_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            _viewModel.LoadServices(e);
        }
        private void ActivitySelectorPopupBackgroundTapped(object sender, EventArgs e)
        {
            _viewModel.IsActivitySelectorVisible = false;
        }
    }
}
