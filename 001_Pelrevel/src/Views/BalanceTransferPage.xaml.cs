/*
 * Shows a balance-transfer screen for one balance item, with a TransferBalanceViewModel built from
 * that item as its binding context and a navigation bar titled from the app resources.
 */
using pelrevel.mobile.BusinessLayer;
using Pelrevel.Behaviors;
using Pelrevel.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BalanceTransferPage : ContentPage
    {
        public BalanceTransferPage(INavigation navigation, BalanceItem balanceItem)
        {
            this.InitializeComponent();
            this.BindingContext = new TransferBalanceViewModel(this.Navigation, balanceItem);
            SetupActionBar();

        }

        public void SetupActionBar()
        {
            NavigationPage.SetHasNavigationBar(this, true);
            // Localized resource text, so the title follows the app's current language.
            Title = ResX.AppResources.TransferBalance;
        }
    }
}
