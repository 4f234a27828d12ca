using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using pelrevel.mobile.BusinessLayer;
using Pelrevel.ViewModels;

namespace Pelrevel.Views
{
    /// <summary>
    /// Lists the user's services with the shown one marked; tapping another switches to it.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServiceSelectionPage : ContentPage
    {
        public ServiceSelectionPage(AuthServicesList services, OverviewViewModel overviewViewModel)
        {
            InitializeComponent();
            BindingContext = new ServiceSelectionViewModel(Navigation, services, overviewViewModel);
        }
    }
}
