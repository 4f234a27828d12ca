/*
 * Code-behind for a list cell with no logic; its constructor loads the compiled XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Views.ViewCells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MarginCell : ViewCell
    {
        public MarginCell()
        {
            InitializeComponent();
        }
    }
}
