using Xamarin.Forms;
using Xamarin.Forms.Xaml;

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
    }
}
