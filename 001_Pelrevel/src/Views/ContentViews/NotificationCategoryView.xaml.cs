using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Pelrevel.Controls;
using Pelrevel.ViewModels;

namespace Pelrevel.Views.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationCategoryView : ContentView
    {
        /// <summary>
        /// The row gets its name, switch state, visibility and tap command only from the inherited
        /// BindingContext.
        /// </summary>
        public NotificationCategoryView()
        {
            // Must run first: XAML builds the child views and their bindings.
            InitializeComponent();
        }

        /// <summary>
        /// A flip of the switch itself does what a tap on the row does, so the choice is saved.
        /// </summary>
        void OnSwitchToggled(object sender, ToggledEventArgs e)
        {
            if (BindingContext is NotificationCategoryViewModel category && category.IsToggled != e.Value)
            {
                category.CategoryClickCommand.Execute(category);
            }
        }
    }
}
