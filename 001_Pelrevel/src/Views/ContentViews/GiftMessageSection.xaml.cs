/*
 * Loads the compiled XAML layout for a Xamarin.Forms content view.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Views.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class GiftMessageSection : ContentView
	{
		public GiftMessageSection ()
		{
			// Without this call the view's XAML-declared controls are never created.
			InitializeComponent ();
		}
	}
}
