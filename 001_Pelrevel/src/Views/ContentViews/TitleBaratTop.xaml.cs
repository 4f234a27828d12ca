/*
 * A Xamarin.Forms view that makes its own BaseViewModel, binds to it, and lets callers run
 * SetTitleData on that model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Pelrevel;
using Pelrevel.ViewModels;

namespace Pelrevel.Views.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TitleBaratTop : ContentView
    {
        private readonly BaseViewModel _viewModel;

        public TitleBaratTop()
        {
            InitializeComponent();
            _viewModel = new BaseViewModel();
            // Each instance gets a separate model, so XAML bindings in this view only see changes
            // made through RefreshTitleData.
            this.BindingContext = _viewModel;
        }

        public void RefreshTitleData()
        {
            _viewModel.SetTitleData();
        }
    }
}
