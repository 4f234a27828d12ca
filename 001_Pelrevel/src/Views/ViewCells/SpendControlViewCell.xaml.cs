/*
 * Sets up a list cell whose grid gets two star-sized columns, giving the right column a larger
 * share on narrower iOS or Android screens.
 */
using pelrevel.mobile.BusinessLayer;

using Pelrevel.Models;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Views.ViewCells
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SpendControlViewCell : ViewCell
	{
		public SpendControlViewCell()
		{
			InitializeComponent();

            // Must follow InitializeComponent, which creates SpendGrid from the XAML.
            double screenWidth = Helper.GetDeviceScaledWidth();
            // For example, a width of 400 gives 70/30 on iOS but 75/25 on Android; any other
            // platform always gets 75/25.
            if ((Device.RuntimePlatform == Device.iOS && screenWidth <= 414) ||
                  (Device.RuntimePlatform == Device.Android && screenWidth <= 384))
            {
                SpendGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70, GridUnitType.Star) });
                SpendGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30, GridUnitType.Star) });
            }
            else
            {
                SpendGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(75, GridUnitType.Star) });
                SpendGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(25, GridUnitType.Star) });
            }
		}
    }
}
