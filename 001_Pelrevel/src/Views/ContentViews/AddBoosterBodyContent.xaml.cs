/*
 * Code-behind for a content view whose layout comes entirely from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Pelrevel.Views.ContentViews
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AddBoosterBodyContent : ContentView
	{
		public AddBoosterBodyContent()
		{
			// Builds the controls declared in XAML; they don't exist before this call.
			InitializeComponent();
		}
	}
}
