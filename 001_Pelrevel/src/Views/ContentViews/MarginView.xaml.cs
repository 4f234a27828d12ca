/*
 * Code-behind for a Xamarin.Forms content view that only loads its layout from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Views.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MarginView : ContentView
    {
        public MarginView()
        {
            InitializeComponent();
        }
    }
}
