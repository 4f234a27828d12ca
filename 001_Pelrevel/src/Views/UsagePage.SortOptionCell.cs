/*
 * Builds the list cell for one sort option on the usage page: a label bound to Name sits inside an
 * indented stack, and IsSelected sets the label's font and the stack's background through
 * converters found by key. Each key is looked up in the page's resources first, then in the
 * application's.
 */
using Xamarin.Forms;

namespace Pelrevel.Views
{
    public partial class UsagePage
    {
        private ViewCell CreateSortOptionCell()
        {
            var label = new Label
            {
                HeightRequest = 35d,
                TextColor = (Color)FindResource("SlideWindowTextColour"),
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            label.SetBinding(Label.FontAttributesProperty,
                new Binding("IsSelected", converter: (IValueConverter)FindResource("FontAttributesSelectionConverter")));
            label.SetBinding(Label.TextProperty, "Name");

            var stack = new StackLayout
            {
                Margin = new Thickness(10d, 0d, 0d, 0d),
                AutomationId = "UsageSortStack",
                VerticalOptions = LayoutOptions.Center
            };
            stack.SetBinding(VisualElement.BackgroundColorProperty,
                new Binding("IsSelected",
                    converter: (IValueConverter)FindResource("SelectionCellColourConverter"),
                    converterParameter: new Binding("SelectedSort")));
            stack.Children.Add(label);

            var cell = new ViewCell { View = stack };
            // The cell accepts taps only while the bound item's IsApplied is true.
            cell.SetBinding(Cell.IsEnabledProperty, "IsApplied");
            return cell;
        }

        private object FindResource(string key)
        {
            // Page resources win over application resources with the same key; null comes back
            // when neither holds the key.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
