using Pelrevel.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Views.ContentViews
{
    /// <summary>
    /// This is a simple category divider for the BillView list, it is a visual identifier.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BillCategoryView : ContentView
    {
        public BillCategoryView()
        {
            // InitializeComponent must run first: it builds the XAML tree whose labels bind to the
            // inherited BindingContext.
            InitializeComponent();
        }
    }
}
