using Pelrevel.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SpendControlPopupView : ContentView
    {
        SpendControlPopupView spendControlPopupView;

        public SpendControlPopupView()
        {
            InitializeComponent();

            // The view is its own binding context, so every XAML binding resolves against this
            // class's members.
            BindingContext = spendControlPopupView = this;
        }
    }
}
