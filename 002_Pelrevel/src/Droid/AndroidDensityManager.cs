/*
 * Maps the screen's dots-per-inch bucket from the app's display metrics to the short density name
 * that AndroidHelper returns, for shared code that asks for it.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using System.Dynamic;
using pelrevel.mobile.droid;

namespace Pelrevel.Droid
{
    public class AndroidDensityManager : IDensityManager
    {
        public string GetDensity()
        {
            return AndroidHelper.GetDensityString(Application.Context.Resources.DisplayMetrics.DensityDpi);
        }
    }
}
