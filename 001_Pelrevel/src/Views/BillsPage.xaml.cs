/*
 * The bills tab page owns one BillsViewModel. It loads the bills on its first appearance, and
 * again on the next appearance after AllowRefresh re-arms the flag.
 */
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Pelrevel.ViewModels;

namespace Pelrevel.Views
{
    /// <summary>
    /// The bills tab. A notification for a bill reaches it through viewModel.GetBills(billId).
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BillsPage : ContentPage, IRefreshablePage
    {
        public readonly BillsViewModel viewModel;

        public BillsPage()
        {
            InitializeComponent();
            viewModel = new BillsViewModel(Navigation);
            BindingContext = viewModel;
        }

        public async Task RefreshPage(string contentId = null)
        {
            // Loads regardless of FirstAppearanceFlag; contentId is not used.
            await viewModel.FetchAllData();
        }

        public void AllowRefresh(string contentId = null)
        {
            // The next OnAppearing then reloads the bills.
            viewModel.FirstAppearanceFlag = true;
        }

        public void RefreshTitleData()
        {
            TitleBar.RefreshTitleData();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Later appearances keep the loaded list until AllowRefresh sets the flag again.
            await viewModel.DoOnFirstAppearanceAsync(viewModel.FetchAllData);
        }
    }
}
