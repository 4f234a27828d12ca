/*
 * A Xamarin.Forms content view compiled from XAML; its constructor only builds the markup-defined
 * layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Views.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetailsForProductsForChangeOptionsView : ContentView
    {
        public DetailsForProductsForChangeOptionsView()
        {
            // Without this call the XAML elements are never created and the view stays empty.
            InitializeComponent();
        }
    }
}
