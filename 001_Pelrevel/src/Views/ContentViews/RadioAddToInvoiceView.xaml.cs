/*
 * A reusable Xamarin.Forms content view whose layout comes entirely from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Pelrevel.Helpers;

namespace Pelrevel.Views.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RadioAddToInvoiceView : ContentView
    {
        public RadioAddToInvoiceView()
        {
            // Builds the XAML-declared child elements; without this call the view stays empty.
            InitializeComponent();
        }
    }
}
