using System.Collections;
using Xamarin.Forms;

namespace Pelrevel.Custom.Lobster.Controls
{
    /// <summary>
    /// The options list on the reverse of a card: one label per item of ItemsSource.
    /// </summary>
    public class CardViewOptions : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(CardViewOptions), null,
            propertyChanged: (bindable, oldValue, newValue) => BindableLayout.SetItemsSource(bindable, (IEnumerable)newValue));

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public CardViewOptions()
        {
            BindableLayout.SetItemTemplate(this, new DataTemplate(() =>
            {
                var label = new Label { FontSize = App.MediumFontSize, TextColor = Color.Black };
                label.SetBinding(Label.TextProperty, ".");
                return label;
            }));
        }
    }
}
