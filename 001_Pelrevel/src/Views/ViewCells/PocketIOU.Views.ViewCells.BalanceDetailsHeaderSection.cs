/*
 * A Xamarin.Forms view whose layout comes from XAML that is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Diagnostics;

namespace Pelrevel.Views.ViewCells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BalanceDetailsHeaderSection : ContentView
    {
        public BalanceDetailsHeaderSection()
        {
            // Builds the XAML-defined content, so it must run before any child element is used.
            InitializeComponent();
        }
    }
}
