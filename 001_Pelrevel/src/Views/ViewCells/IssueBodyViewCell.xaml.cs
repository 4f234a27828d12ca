/*
 * Xamarin.Forms list cell whose layout is defined in compiled XAML; the code-behind only loads
 * that layout and passes appearance on to the base cell.
 */
using Pelrevel.Views.ContentViews;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Views.ViewCells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IssueBodyViewCell : ViewCell
    {
        public IssueBodyViewCell()
        {
            // Builds the XAML-declared controls, so any named element from the markup is only
            // usable after this call.
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}
