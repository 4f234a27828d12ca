using Pelrevel.ResX;
using Pelrevel.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Views
{
    /// <summary>
    /// The bill payment that the Pay now buttons of the Overview and Payments tabs open.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MakePaymentPage : Pelrevel.Controls.CustomContentPage
    {
        private readonly MakePaymentViewModel _model;

        public MakePaymentPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, true);
            Title = AppResources.MakePayment;
            _model = new MakePaymentViewModel(Navigation);
            BindingContext = _model;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await _model.DoOnFirstAppearanceAsync(_model.FetchAllData);
        }
    }
}
