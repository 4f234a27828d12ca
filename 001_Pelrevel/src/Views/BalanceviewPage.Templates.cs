/*
 * Supplies the row templates for a balance list and looks up the styling values they use. One
 * template wraps a SpendControlViewCell. The other builds a read-only row where a bound amount
 * sits on the left and a bound expiry on the right. FindResource reads sizes and colours from the
 * page's resources first, then from the application's.
 */
using Xamarin.Forms;
using Pelrevel.Controls;
using Pelrevel.Views.ViewCells;

namespace Pelrevel.Views
{
    public partial class BalanceviewPage : CustomContentPage
    {
        private DataTemplate CreateSpendControlTemplate()
        {
            // The factory runs once for each cell created, so each row gets its own
            // SpendControlViewCell.
            return new DataTemplate(() => new SpendControlViewCell());
        }

        private DataTemplate CreateBalanceTemplate()
        {
            return new DataTemplate(() =>
            {
                var amountLabel = new Label();
                Grid.SetRow(amountLabel, 0);
                Grid.SetColumn(amountLabel, 0);
                // These keys must resolve to a boxed double or Color, because FindResource returns
                // null when a key is absent and the casts depend on it.
                amountLabel.FontSize = (double)FindResource("MidMediumSize");
                amountLabel.HorizontalTextAlignment = TextAlignment.Start;
                amountLabel.SetBinding(Label.TextProperty, "BalanceAmount");
                amountLabel.TextColor = (Color)FindResource("LightGreyColour");

                var expiryLabel = new Label();
                Grid.SetRow(expiryLabel, 0);
                Grid.SetColumn(expiryLabel, 1);
                expiryLabel.FontSize = (double)FindResource("MidMediumSize");
                expiryLabel.HorizontalTextAlignment = TextAlignment.End;
                expiryLabel.SetBinding(Label.TextProperty, "BalanceExpiry");
                expiryLabel.TextColor = (Color)FindResource("Dark");

                var grid = new Grid
                {
                    Padding = new Thickness(20, 5),
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // The star column takes whatever width the auto-sized expiry column leaves, so the
                // amount stretches while the expiry keeps its natural width.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.Children.Add(amountLabel);
                grid.Children.Add(expiryLabel);

                var stack = new StackLayout
                {
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                stack.Children.Add(grid);

                return new ViewCell
                {
                    IsEnabled = false,
                    View = stack
                };
            });
        }

        private object FindResource(string key)
        {
            object value;
            // When both dictionaries define a key, the page's value wins over the application's.
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value;
            if (Application.Current != null && Application.Current.Resources != null
                && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
