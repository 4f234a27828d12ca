/*
 * List cell laid out by compiled XAML; the constructor loads that layout, then creates its own
 * button view model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Pelrevel.ViewModels;

namespace Pelrevel.Views.ViewCells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ButtonCell : ViewCell
    {
        private ButtonViewModel _viewmodel;

        public ButtonCell()
        {
            InitializeComponent();

            _viewmodel = new ViewModels.ButtonViewModel();
        }
    }
}
