/*
 * Code-behind for a Xamarin.Forms content view whose layout is declared in XAML compiled at build
 * time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Pelrevel.Behaviors;

namespace Pelrevel.Views.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomPopUpView : ContentView
    {
        public CustomPopUpView()
        {
            // Builds the elements declared in the XAML, so the view shows nothing without this
            // call.
            InitializeComponent();
        }
    }
}
