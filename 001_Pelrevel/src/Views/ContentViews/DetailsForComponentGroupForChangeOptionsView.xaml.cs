/*
 * Code-behind for a XAML-compiled content view; its constructor only loads the markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Views.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetailsForComponentGroupForChangeOptionsView : ContentView
    {
        public DetailsForComponentGroupForChangeOptionsView()
        {
            // Builds the controls declared in the paired XAML, so named elements stay null until
            // this runs.
            InitializeComponent();
        }
    }
}
