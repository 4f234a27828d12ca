/*
 * Code-behind for a XAML ContentView whose markup is compiled at build time and loaded by the
 * constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomIconLabelView : ContentView
    {
        public CustomIconLabelView()
        {
            InitializeComponent();
        }
    }
}
