/*
 * Colors the Android status bar from static values on the shared StatusBarEffect and acts on the
 * window held in Globals._Window, which must be assigned before the effect attaches. On Lollipop
 * and later it does one of two things when the effect attaches. It makes the status bar
 * transparent and paints the whole window background with a left-to-right gradient of the start
 * and end colors, or it sets the status bar to the plain background color. It then picks dark or
 * light status bar icons from the lightness of that plain color.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using Pelrevel.Effects;
using Pelrevel.Droid.Effects;
using SelfServicePCL;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ResolutionGroupName("Xamarin")]
[assembly: ExportEffect(typeof(AndroidStatusBarEffect), nameof(StatusBarEffect))]
namespace Pelrevel.Droid.Effects
{
    public class AndroidStatusBarEffect : PlatformEffect
    {
        
        protected override void OnAttached()
        {

            // The colors come from static accessors, not from the attached element, so every
            // attached instance reads the same values.
            var color = StatusBarEffect.GetBackgroundColor().ToAndroid();
            var startcolor = StatusBarEffect.GetGradientStartBackgroundColor();
            var endcolor = StatusBarEffect.GetGradientEndBackgroundColor();
            var isGradientEnabled = StatusBarEffect.GetIsGradientEnabled();
            // Window.SetStatusBarColor exists only from API 21, so older devices keep their
            // default status bar.
            if ((int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.Lollipop)
            {
                
                var window = Globals._Window;
                GradientDrawable.Orientation orientation = GradientDrawable.Orientation.LeftRight;
                var cols = new Tuple<Xamarin.Forms.Color, Xamarin.Forms.Color>(startcolor,endcolor);
                // The gradient is built even when it is not used; Item1 is drawn at the left edge
                // and Item2 at the right.
                GradientDrawable gd = new GradientDrawable(orientation, new int[] { cols.Item1.ToAndroid(), cols.Item2.ToAndroid() });
                if (isGradientEnabled)
                {
                    // DrawsSystemBarBackgrounds lets the window draw behind the system bars, so
                    // the gradient window background shows through the transparent status bar.
                    unchecked { window.SetFlags(WindowManagerFlags.DrawsSystemBarBackgrounds, WindowManagerFlags.DrawsSystemBarBackgrounds); }
                    window.SetStatusBarColor(Android.Graphics.Color.Transparent);
                    window.SetBackgroundDrawable(gd);
                }
                else
                    window.SetStatusBarColor(color);
                // The icon color is chosen from the plain color even when the gradient is shown.
                SetStatusBarTextColor(window, color);
            }
        }

        protected override void OnDetached()
        {
            
        }

        private void SetStatusBarTextColor(Window window, Android.Graphics.Color barColor)
        {
            // A lightness above 127.5 counts as a light bar and selects dark icons.
            bool blackStatusBarText = (ColourHelper.LightnessFromRGB(barColor.R, barColor.G, barColor.B) > 127.5);
            if (blackStatusBarText)
            {
                // LightStatusBar gives dark status icons. Assigning the whole value replaces any
                // other system UI flags already set on the decor view.
                window.DecorView.SystemUiVisibility = (StatusBarVisibility)SystemUiFlags.LightStatusBar;
            }
            else
            {

                // Clearing every flag restores light icons, and it also clears any other system UI
                // flags.
                window.DecorView.SystemUiVisibility = (StatusBarVisibility)0;
            }
                
        }
    }

    /// <summary>
    /// Process-wide holder for the window the status bar effect draws on; it returns whatever was
    /// last assigned.
    /// </summary>
    public static class Globals
    {
        private static Android.Views.Window window;
        public static Android.Views.Window _Window
        {
            get { return window; }
            set { window = value; }
        }
    }
}
