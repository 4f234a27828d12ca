/*
 * Code-behind for a compiled XAML view whose layout is defined entirely in its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Pelrevel.ViewModels;
using Pelrevel.Views.ViewCells;

namespace Pelrevel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddBoosterBodyContent : ContentView
    {
        public AddBoosterBodyContent()
        {
            // Builds the controls declared in the markup.
            InitializeComponent();
        }
    }
}
