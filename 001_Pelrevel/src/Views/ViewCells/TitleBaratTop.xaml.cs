/*
 * A Xamarin.Forms view that binds its XAML to a view model it creates itself and reloads title
 * data when callers invoke RefreshTitleData.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Pelrevel.ViewModels;

namespace Pelrevel.Views.ViewCells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TitleBaratTop : ContentView
    {
        readonly BaseViewModel _viewModel;
        public TitleBaratTop()
        {
            this.InitializeComponent();
            // Each instance builds its own view model, so refreshing one title bar leaves other
            // instances unchanged.
            _viewModel = new BaseViewModel();
            BindingContext = _viewModel;
        }
        public void RefreshTitleData()
        {
            _viewModel.SetTitleData();
        }
    }
}
