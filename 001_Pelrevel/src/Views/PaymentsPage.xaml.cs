/*
 * Binds the payments tab to a PaymentViewModel and lets the tab host reload it: RefreshPage
 * fetches all data at once, AllowRefresh sets the view model's FirstAppearanceFlag, and
 * OnAppearing hands FetchAllData to DoOnFirstAppearanceAsync.
 */
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Pelrevel.ViewModels;

namespace Pelrevel.Views
{
    /// <summary>
    /// The payments tab: amount owed and the payments made.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentsPage : ContentPage, IRefreshablePage
    {
        private readonly PaymentViewModel _viewModel;

        public PaymentsPage()
        {
            InitializeComponent();
            _viewModel = new PaymentViewModel(Navigation);
            // Set after the view model exists, so the XAML bindings resolve against it.
            BindingContext = _viewModel;
        }

        public async Task RefreshPage(string contentId = null)
        {
            await _viewModel.FetchAllData();
        }

        public void AllowRefresh(string contentId = null)
        {
            _viewModel.FirstAppearanceFlag = true;
        }

        public void RefreshTitleData()
        {
            // The host calls this on each refresh and when it adds the tab.
            TitleBar.RefreshTitleData();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await _viewModel.DoOnFirstAppearanceAsync(_viewModel.FetchAllData);
        }
    }
}
