/*
 * A Xamarin.Forms list cell whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Views.ViewCells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentViewCell : ViewCell
    {
        public PaymentViewCell()
        {
            // Builds the cell's views from that XAML.
            InitializeComponent();
        }
    }
}
