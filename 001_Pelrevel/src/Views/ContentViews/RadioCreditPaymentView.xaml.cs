/*
 * Code-behind for a Xamarin.Forms content view whose layout comes from XAML compiled at build
 * time.
 */
namespace Pelrevel.Views.ContentViews
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RadioCreditPaymentView : ContentView
    {
        public RadioCreditPaymentView()
        {
            // Builds the XAML-declared elements, which are unavailable before this call.
            this.InitializeComponent();
        }
    }
}
