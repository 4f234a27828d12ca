/*
 * List cell with no logic of its own; the compiled XAML loaded by InitializeComponent supplies its
 * view.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Views.ViewCells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServiceActivityCell : ViewCell
    {
        public ServiceActivityCell()
        {
            InitializeComponent();
        }
    }
}
