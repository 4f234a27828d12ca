/*
 * Shows the options-change confirmation by binding the page to the given ChangeOptionsViewModel,
 * and keeps that model so that its IsBackVisible flag decides whether the page pops itself when it
 * disappears.
 */
using Pelrevel.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmationChangeOfOptionsPage : ContentPage
    {
        private ChangeOptionsViewModel _model;

        public ConfirmationChangeOfOptionsPage(ChangeOptionsViewModel changeOptionsViewModel)
        {
            InitializeComponent();

            _model = changeOptionsViewModel;

            BindingContext = changeOptionsViewModel;

            SetupActionBar();
        }

        
        public void SetupActionBar()
        {
            NavigationPage.SetHasNavigationBar(this, true);

            Title = ResX.AppResources.ChangeOptions;
        }

        protected override void OnDisappearing()
        {
            // When IsBackVisible is true the page is popped and the base handler is skipped;
            // otherwise only the base handler runs.
            if (_model.IsBackVisible)
            {
                Navigation.PopAsync();
            }
            else
            {
                base.OnDisappearing();
            }
        }
    }
}
