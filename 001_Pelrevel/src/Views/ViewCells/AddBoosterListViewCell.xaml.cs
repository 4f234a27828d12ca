/*
 * Code-behind for a Xamarin.Forms view whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Views.ViewCells
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AddBoosterListViewCell : ContentView
	{
		public AddBoosterListViewCell()
		{
			// Builds the XAML-defined children, which don't exist before this call.
			InitializeComponent();
		}
	}
}
