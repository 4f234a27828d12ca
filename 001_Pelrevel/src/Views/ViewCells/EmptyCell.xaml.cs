/*
 * List cell without its own logic; the constructor only loads its compiled XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Pelrevel.ViewModels;

namespace Pelrevel.Views.ViewCells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmptyCell : ViewCell
    {
        public EmptyCell()
        {
            InitializeComponent();
        }
    }
}
