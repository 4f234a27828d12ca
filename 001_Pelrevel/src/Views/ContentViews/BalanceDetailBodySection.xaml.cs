/*
 * A Xamarin.Forms content view whose visual tree is defined entirely in its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Views.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BalanceDetailBodySection : ContentView
    {
        public BalanceDetailBodySection()
        {
            // Builds the XAML-declared elements; any named elements are null until this call runs.
            InitializeComponent();
        }
    }
}
