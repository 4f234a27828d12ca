/*
 * A reusable view rather than a list cell, whose constructor loads its compiled XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Views.ViewCells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewRecurringCell : ContentView
    {
        public NewRecurringCell()
        {
            InitializeComponent();
        }
    }
}
