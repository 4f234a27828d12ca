/*
 * Code-behind for a Xamarin.Forms content view; all of its layout comes from compiled XAML, with
 * no added behavior.
 */
using Pelrevel.Views.ViewCells;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Views.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LocationFilterView : ContentView
    {
        public LocationFilterView()
        {
            InitializeComponent();
        }
    }
}
