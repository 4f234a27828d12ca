/*
 * Code-behind for the payment pop-up view, which only loads its compiled XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Views.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentPopUpView : ContentView
    {
        public PaymentPopUpView()
        {
            InitializeComponent();
        }
    }
}
