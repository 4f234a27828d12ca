using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Pelrevel.ViewModels;

namespace Pelrevel.Views.ContentViews
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class NotificationHeaderView : ContentView
    {
        /// <summary>
        /// Layout and bindings live in XAML; compiled XAML checks markup at build time.
        /// </summary>
        public NotificationHeaderView ()
        {
            InitializeComponent ();
        }

        /// <summary>
        /// A flip of the switch itself does what a tap on the row does, so the choice is saved.
        /// </summary>
        void OnSwitchToggled(object sender, ToggledEventArgs e)
        {
            if (BindingContext is NotificationItemViewModel item && item.IsToggled != e.Value)
            {
                item.HeaderClickCommand.Execute(item);
            }
        }
    }
}
