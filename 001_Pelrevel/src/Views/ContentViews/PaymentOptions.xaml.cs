/*
 * Code-behind for a Xamarin.Forms content view whose XAML is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Views.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentOptions : ContentView
    {
        public PaymentOptions ()
        {
            // Builds the controls declared in the paired XAML.
            InitializeComponent();
        }
    }
}
