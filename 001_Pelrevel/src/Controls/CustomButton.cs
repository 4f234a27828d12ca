/*
 * Declares the bindable properties a platform renderer reads to draw this button. The class holds
 * values only, and each CLR property forwards to GetValue and SetValue on its BindableProperty, so
 * XAML bindings, styles and the renderer all see one stored value.
 */
using Xamarin.Forms;

namespace Pelrevel.Controls
{
    /// <summary>
    /// Button whose platform renderer draws a rounded background when IsCurvedCornersEnabled: a
    /// StartColor-to-EndColor gradient, or plain BackgroundTintColor when IsGradientEnabled is false.
    /// CornerRadius, BorderWidth and BorderColor are the Button's own.
    /// </summary>
    public class CustomButton : Button
    {
        /// <summary>
        /// Defaults to Transparent, so with the gradient off and no tint set the background shows
        /// nothing.
        /// </summary>
        public static readonly BindableProperty BackgroundTintColorProperty = BindableProperty.Create(nameof(BackgroundTintColor), typeof(Color), typeof(CustomButton), Color.Transparent);
        /// <summary>
        /// False by default, so none of the rounded drawing applies until a page or style turns it
        /// on.
        /// </summary>
        public static readonly BindableProperty IsCurvedCornersEnabledProperty = BindableProperty.Create(nameof(IsCurvedCornersEnabled), typeof(bool), typeof(CustomButton), false);
        /// <summary>
        /// With neither colour set, the gradient runs from Gray to Black.
        /// </summary>
        public static readonly BindableProperty StartColorProperty = BindableProperty.Create(nameof(StartColor), typeof(Color), typeof(CustomButton), Color.Gray);
        public static readonly BindableProperty EndColorProperty = BindableProperty.Create(nameof(EndColor), typeof(Color), typeof(CustomButton), Color.Black);
        /// <summary>
        /// As in GradientView, the default follows the GradientFillYN setting, read once.
        /// </summary>
        public static readonly BindableProperty IsGradientEnabledProperty = BindableProperty.Create(nameof(IsGradientEnabled), typeof(bool), typeof(CustomButton), CoreSettings.Current.GradientFillYN.Equals("Y"));

        /// <summary>
        /// Setting any of these through SetValue raises a property change that bindings and the
        /// renderer can react to.
        /// </summary>
        public Color BackgroundTintColor
        {
            get { return (Color)GetValue(BackgroundTintColorProperty); }
            set { SetValue(BackgroundTintColorProperty, value); }
        }
        public bool IsCurvedCornersEnabled
        {
            get { return (bool)GetValue(IsCurvedCornersEnabledProperty); }
            set { SetValue(IsCurvedCornersEnabledProperty, value); }
        }
        public Color StartColor
        {
            get { return (Color)GetValue(StartColorProperty); }
            set { SetValue(StartColorProperty, value); }
        }
        public Color EndColor
        {
            get { return (Color)GetValue(EndColorProperty); }
            set { SetValue(EndColorProperty, value); }
        }
        public bool IsGradientEnabled
        {
            get { return (bool)GetValue(IsGradientEnabledProperty); }
            set { SetValue(IsGradientEnabledProperty, value); }
        }
    }
}
