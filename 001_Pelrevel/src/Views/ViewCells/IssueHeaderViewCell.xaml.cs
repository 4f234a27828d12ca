/*
 * Code-behind for a list cell whose layout comes from compiled XAML loaded at construction.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Views.ViewCells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IssueHeaderViewCell : ViewCell
    {
        public IssueHeaderViewCell()
        {
            InitializeComponent();
        }
    }
}
