/*
 * Code-behind for a Xamarin.Forms ContentView whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Views.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PackageHeaderView : ContentView
    {
        public PackageHeaderView()
        {
            // Builds the elements declared in the XAML; named children stay null until this runs.
            InitializeComponent();
        }
    }
}
