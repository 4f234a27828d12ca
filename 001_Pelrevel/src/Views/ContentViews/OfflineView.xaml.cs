/*
 * Code-behind for a XAML content view whose constructor only loads its compiled markup.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Views.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OfflineView : ContentView
    {
        public OfflineView()
        {
            // Creates the elements declared in the XAML; anything referencing them must come
            // after.
            InitializeComponent();
        }
    }
}
