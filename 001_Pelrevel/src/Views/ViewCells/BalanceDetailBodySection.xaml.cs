/*
 * Code-behind for a Xamarin.Forms content view whose layout comes from XAML compiled at build
 * time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Views.ViewCells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BalanceDetailBodySection : ContentView
    {
        public BalanceDetailBodySection()
        {
            // Builds the XAML-declared elements, which are missing until this call runs.
            InitializeComponent();
        }
    }
}
