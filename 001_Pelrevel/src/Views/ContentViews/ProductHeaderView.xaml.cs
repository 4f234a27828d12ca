/*
 * Code-behind for a Xamarin.Forms content view whose XAML is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Views.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductHeaderView : ContentView
    {
        public ProductHeaderView()
        {
            // Builds the XAML-declared children; they don't exist before this call.
            InitializeComponent();
        }
    }
}
