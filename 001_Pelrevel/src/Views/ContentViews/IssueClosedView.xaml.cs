/*
 * Content view whose layout lives wholly in its XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Views.ContentViews
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class IssueClosedView : ContentView
	{
		public IssueClosedView()
		{
			InitializeComponent();
		}
	}
}
