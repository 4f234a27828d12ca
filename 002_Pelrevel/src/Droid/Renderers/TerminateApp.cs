/*
 * Closes the app from shared code. The current activity is hidden first, then FinishAffinity
 * finishes it and the activities below it in its task that share its affinity.
 */
using Pelrevel.Helpers;

[assembly: Xamarin.Forms.Dependency(typeof(Pelrevel.Droid.Renderers.TerminateApp))]
namespace Pelrevel.Droid.Renderers
{
    public class TerminateApp : ITerminateApp
    {
        public void CloseApp()
        {
           var activity = Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity;
            activity.SetVisible(false);
            activity.FinishAffinity();
        }
    }
}
