/*
 * Passes each ILogService call unchanged to the Android log at the matching priority, so tagged
 * messages show up in logcat. The assembly attribute registers the class so Xamarin.Forms
 * DependencyService can supply it as the log service.
 */
using Xamarin.Forms;
using Pelrevel.Droid;
using Android.Util;

//A platform specific implementation of the LOG service

[assembly: Dependency(typeof(AndroidLogService))]
namespace Pelrevel.Droid
{
    public class AndroidLogService : ILogService
    {
        /// <summary>
        /// DependencyService builds the instance through this parameterless constructor, and there
        /// is no state to set up.
        /// </summary>
        public AndroidLogService()
        {
        }

        public void Debug(string tag, string message)
        {
            Log.Debug(tag, message);
        }

        public void Error(string tag, string message)
        {
            Log.Error(tag, message);
        }

        public void Info(string tag, string message)
        {
            Log.Info(tag, message);
        }

        public void Verbose(string tag, string message)
        {
            Log.Verbose(tag, message);
        }

        public void Warn(string tag, string message)
        {
            Log.Warn(tag, message);
        }
    }
}
