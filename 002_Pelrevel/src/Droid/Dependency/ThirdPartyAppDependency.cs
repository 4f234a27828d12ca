/*
 * Launches another installed Android app by package name for shared code through IAppHandler,
 * which is registered with the Xamarin.Forms dependency service. LaunchApp first asks
 * IsAppInstalled, then gets the package's launch intent and starts it from the application
 * context. It returns true only when StartActivity was reached and did not throw, and false
 * otherwise.
 */
using Android.Content;
using Android.Content.PM;
using Pelrevel.Helpers;

[assembly: Xamarin.Forms.Dependency(typeof(Pelrevel.Droid.Dependency.ThirdPartyAppDependency))]
namespace Pelrevel.Droid.Dependency
{
    class ThirdPartyAppDependency : IAppHandler
    {
        public bool LaunchApp(string packageName)
        {
            bool isSuccess = false;
            try
            {
                PackageManager manager = global::Android.App.Application.Context.PackageManager;

                if (IsAppInstalled(packageName))
                {
                    Intent i = manager.GetLaunchIntentForPackage(packageName);
                    // A package with no launchable activity gives a null intent, and isSuccess
                    // then stays false.
                    if (i != null)
                    {
                        // NewTask is needed because the intent is started from the application
                        // context rather than from an activity.
                        i.SetFlags(ActivityFlags.NewTask);
                        global::Android.App.Application.Context.StartActivity(i);
                        isSuccess = true;
                    }
                }
                else
                {
                    isSuccess = false;
                }

            }
            catch (ActivityNotFoundException e)
            {
                // An intent whose activity cannot be resolved when it is started is reported as
                // false instead of propagating.
                isSuccess = false;
            }
            return isSuccess;
        }

        private bool IsAppInstalled(string packageName)
        {
            PackageManager pm = global::Android.App.Application.Context.PackageManager;
            try
            {
                // Any exception here, such as the lookup failing for an unknown package, is
                // treated as not installed.
                pm.GetPackageInfo(packageName, PackageInfoFlags.Activities);
                return true;
            }
            catch (System.Exception e)
            {
                return false;
            }

        }


    }
}
