/*
 * Code-behind for a Xamarin.Forms ViewCell whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Custom.Lobster.Views.ViewCells {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LobsterPaymentItemCell : ViewCell {
		public LobsterPaymentItemCell() {
			// Builds the cell's child views from its XAML markup.
			InitializeComponent();
		}
	}
}
