/*
 * Hosts XAML-defined content; the constructor only loads the compiled markup through
 * InitializeComponent.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Views.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ButtonView : ContentView
    {
        public ButtonView()
        {
            InitializeComponent();
        }
    }
}
