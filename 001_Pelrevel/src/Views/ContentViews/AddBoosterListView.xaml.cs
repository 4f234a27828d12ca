/*
 * A XAML-compiled content view that builds its markup-defined layout and adds no binding-context
 * handling of its own.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Views.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddBoosterListView : ContentView
    {
        public AddBoosterListView()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            // Only calls the base, so the BindingContextChanged event still fires.
            base.OnBindingContextChanged();
        }
    }
}
