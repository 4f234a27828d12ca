/*
 * Code-behind for a Xamarin.Forms content view whose XAML is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Views.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DetailsForProductsInPackageView : ContentView
	{
		public DetailsForProductsInPackageView ()
		{
			// Builds the paired XAML layout; named elements exist only after this call.
			InitializeComponent ();
		}
	}
}
