/*
 * Code-behind for a Xamarin.Forms content view whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Views.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RadioGatewayPaymentView : ContentView
    {
        public RadioGatewayPaymentView()  
        {            
            // Builds the XAML-declared elements; named fields stay null until this runs.
            InitializeComponent();            
        }
    }
}
