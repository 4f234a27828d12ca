using Xamarin.Forms;

namespace Pelrevel.Controls
{
    /// <summary>
    /// Switch with separate track and thumb colours for the off and on states. Forms' own
    /// OnColor and ThumbColor follow ToggledBackgroundColor and the thumb colour of the current
    /// state; SwitchBackgroundColor and OutlineColor are for a platform renderer.
    /// </summary>
    public class CustomSwitch : Switch
    {
        public static readonly BindableProperty ButtonFillColorProperty = BindableProperty.Create(nameof(ButtonFillColor), typeof(Color), typeof(CustomSwitch), Color.Default, propertyChanged: OnColoursChanged);
        public static readonly BindableProperty ButtonFillToggledColorProperty = BindableProperty.Create(nameof(ButtonFillToggledColor), typeof(Color), typeof(CustomSwitch), Color.Default, propertyChanged: OnColoursChanged);
        public static readonly BindableProperty OutlineColorProperty = BindableProperty.Create(nameof(OutlineColor), typeof(Color), typeof(CustomSwitch), Color.Default);
        public static readonly BindableProperty SwitchBackgroundColorProperty = BindableProperty.Create(nameof(SwitchBackgroundColor), typeof(Color), typeof(CustomSwitch), Color.Default);
        public static readonly BindableProperty ToggledBackgroundColorProperty = BindableProperty.Create(nameof(ToggledBackgroundColor), typeof(Color), typeof(CustomSwitch), Color.Default, propertyChanged: OnColoursChanged);

        public Color ButtonFillColor
        {
            get { return (Color)GetValue(ButtonFillColorProperty); }
            set { SetValue(ButtonFillColorProperty, value); }
        }
        public Color ButtonFillToggledColor
        {
            get { return (Color)GetValue(ButtonFillToggledColorProperty); }
            set { SetValue(ButtonFillToggledColorProperty, value); }
        }
        public Color OutlineColor
        {
            get { return (Color)GetValue(OutlineColorProperty); }
            set { SetValue(OutlineColorProperty, value); }
        }
        public Color SwitchBackgroundColor
        {
            get { return (Color)GetValue(SwitchBackgroundColorProperty); }
            set { SetValue(SwitchBackgroundColorProperty, value); }
        }
        public Color ToggledBackgroundColor
        {
            get { return (Color)GetValue(ToggledBackgroundColorProperty); }
            set { SetValue(ToggledBackgroundColorProperty, value); }
        }

        public CustomSwitch()
        {
            Toggled += (sender, e) => ApplyColours();
            ApplyColours();
        }

        static void OnColoursChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((CustomSwitch)bindable).ApplyColours();
        }

        void ApplyColours()
        {
            OnColor = ToggledBackgroundColor;
            ThumbColor = IsToggled ? ButtonFillToggledColor : ButtonFillColor;
        }
    }
}
