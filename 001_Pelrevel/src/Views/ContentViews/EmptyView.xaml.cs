/*
 * Code-behind for a build-time-compiled XAML view; the constructor loads its markup.
 */
using Xamarin.Forms.Xaml;

namespace Pelrevel.Views.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmptyView
    {
        public EmptyView()
        {
            InitializeComponent();
        }
    }
}
