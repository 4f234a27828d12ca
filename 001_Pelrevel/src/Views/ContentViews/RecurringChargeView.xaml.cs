/*
 * Code-behind for a compiled XAML content view whose constructor only loads the declared markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Views.ContentViews
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RecurringChargeView : ContentView
	{
		public RecurringChargeView()
		{
			InitializeComponent();
		}
	}
}
