/*
 * Code-behind for a build-compiled XAML content view with no logic beyond loading its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Views.ContentViews
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RadioPaymentCardMethodView : ContentView
	{
		public RadioPaymentCardMethodView()
		{
			InitializeComponent();
		}
	}
}
