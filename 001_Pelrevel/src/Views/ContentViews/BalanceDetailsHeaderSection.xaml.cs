/*
 * Code-behind for a Xamarin.Forms content view whose layout is defined in XAML compiled at build
 * time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Views.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BalanceDetailsHeaderSection : ContentView
    {
        public BalanceDetailsHeaderSection()
        {
            // Builds the XAML-defined children; named elements stay null until this call.
            InitializeComponent();
        }
    }
}
