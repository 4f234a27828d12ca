/*
 * List cell defined entirely by compiled XAML, which the constructor loads through
 * InitializeComponent.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Pelrevel.ViewModels;

namespace Pelrevel.Views.ViewCells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckOptionCell : ViewCell
    {
        public CheckOptionCell()
        {
            InitializeComponent();
        }
    }
}
