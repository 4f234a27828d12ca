/*
 * Reads the installed package's version details from the Android package manager for the app's own
 * package name. The assembly attribute exposes it through Xamarin.Forms DependencyService, and
 * each call queries the package manager again.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

[assembly: Xamarin.Forms.Dependency(typeof(Pelrevel.Droid.AndroidVersionManager))]
namespace Pelrevel.Droid
{
    public class AndroidVersionManager : VersionManager
    {
        public AndroidVersionManager()
        {
        }

        /// <summary>
        /// Joins the version name and build code, so name "1.2.3" with code 45 gives "1.2.3 (45)".
        /// </summary>
        public string GetVersion()
        {
            Context context = Application.Context;
            // Flags 0 asks for the basic package info only, which is enough for the version
            // fields.
            PackageInfo packageInfo = context.PackageManager.GetPackageInfo(context.PackageName, 0);
            // LongVersionCode is there from API 28; older devices have only VersionCode.
            return packageInfo.VersionName + " (" + ((int)Build.VERSION.SdkInt >= 28 ? packageInfo.LongVersionCode : packageInfo.VersionCode).ToString() + ")";
        }

        public string GetVersionName()
        {
            Context context = Application.Context;
            PackageInfo packageInfo = context.PackageManager.GetPackageInfo(context.PackageName, 0);
            return packageInfo.VersionName;
        }
    }
}
