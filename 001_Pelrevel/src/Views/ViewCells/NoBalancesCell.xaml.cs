/*
 * Code-behind for a Xamarin.Forms list cell whose constructor loads its layout from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Views.ViewCells
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class NoBalancesCell : ViewCell
	{
		public NoBalancesCell()
		{
			InitializeComponent ();
		}
	}
}
