/*
 * Reads the system status bar height in pixels from the platform dimension resource. The static
 * Activity must be set before GetHeight is called, and -1 is returned when the resource is not
 * found.
 */
using Android.Content;
using Android.OS;
using Android.Views;
using Pelrevel.Controls;

namespace Pelrevel.Droid.Renderers
{
    public class StatusBar : IStatusBar
    {
        public static Android.App.Activity Activity { get; set; }
        public int GetHeight()
        {
            var result = -1;
            int resourceId = Activity.Resources.GetIdentifier("status_bar_height", "dimen", "android");
            if (resourceId > 0)
            {
                result = Activity.Resources.GetDimensionPixelSize(resourceId);
            }

            return result;
        }
    }
}
