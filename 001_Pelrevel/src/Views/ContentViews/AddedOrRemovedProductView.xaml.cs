/*
 * Code-behind for a content view whose layout comes entirely from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Views.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddedOrRemovedProductView : ContentView
    {
        public AddedOrRemovedProductView()
        {
            // Builds the XAML-declared children, which stay null until this call.
            InitializeComponent();
        }
    }
}
