/*
 * Code-behind for a Xamarin.Forms view whose layout is defined in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Views.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServiceActivityView : ContentView
    {
        public ServiceActivityView()
        {
            // Builds the XAML-defined content; without this call the view renders empty.
            InitializeComponent();
        }
    }
}
