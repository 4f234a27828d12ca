/*
 * List cell whose layout comes from its compiled XAML, loaded by InitializeComponent in the
 * constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Views.ViewCells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RadioOptionCell : ViewCell
    {
        public RadioOptionCell()
        {
            InitializeComponent();
        }
    }
}
