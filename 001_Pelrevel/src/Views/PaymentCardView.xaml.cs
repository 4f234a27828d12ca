/*
 * Code-behind for a reusable view whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentCardView : ContentView
    {
        public PaymentCardView()
        {
            // Builds the elements declared in the XAML markup.
            InitializeComponent();
        }
    }
}
