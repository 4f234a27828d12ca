/*
 * Routes to the platform effect named "Xamarin.StatusBarEffect" and keeps the status bar colours
 * and a gradient flag in static fields. These fields are shared by every instance and by all
 * callers, so whatever was set last is what gets read. Each setter pairs with a getter, and
 * nothing checks or resets the values between pages.
 */
using Xamarin.Forms;

namespace Pelrevel.Effects
{
    public partial class StatusBarEffect : RoutingEffect
    {
        private static bool _isGradientEnabled;
        private static Color BackgroundColor;
        private static Color GradientStartBackgroundColor;
        private static Color GradientEndBackgroundColor;

        public static void SetBackgroundColor(Color color)
        {
            BackgroundColor = color;
        }

        public static void SetGradientStartBackgroundColor(Color color)
        {
            GradientStartBackgroundColor = color;
        }

        public static void SetGradientEndBackgroundColor(Color color)
        {
            GradientEndBackgroundColor = color;
        }

        public static void IsGradientEnabled(bool isGradientEnabled)
        {
            _isGradientEnabled = isGradientEnabled;
        }

        public static Color GetBackgroundColor()
        {
            return BackgroundColor;
        }

        public static Color GetGradientStartBackgroundColor()
        {
            return GradientStartBackgroundColor;
        }

        public static Color GetGradientEndBackgroundColor()
        {
            return GradientEndBackgroundColor;
        }

        public static bool GetIsGradientEnabled()
        {
            return _isGradientEnabled;
        }

        /// <summary>
        /// The id is the resolution group name and the effect name joined by a dot. It must match
        /// the platform registration, or the effect resolves to nothing.
        /// </summary>
        public StatusBarEffect() : base("Xamarin.StatusBarEffect")
        {
        }
    }
}
