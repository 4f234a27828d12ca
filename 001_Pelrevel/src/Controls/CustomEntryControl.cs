using Xamarin.Forms;

namespace Pelrevel.Controls
{
    /// <summary>
    /// Underlined Entry; its platform renderer colours the underline from the enabled and focus
    /// state. EnabledColour is the colour the views give for the enabled line.
    /// </summary>
    public class CustomEntryControl : Entry
    {
        public static readonly BindableProperty EnabledColourProperty = BindableProperty.Create(nameof(EnabledColour), typeof(Color), typeof(CustomEntryControl), Color.Black);

        public Color EnabledColour
        {
            get { return (Color)GetValue(EnabledColourProperty); }
            set { SetValue(EnabledColourProperty, value); }
        }
    }
}
