/*
 * Tells shared Forms code, through DependencyService, whether notifications are enabled for this
 * app, using NotificationManagerCompat on the application context.
 */
using Android.Content;
using Android.Content.PM;
using AndroidX.Core.App;
using Pelrevel.Helpers;

[assembly: Xamarin.Forms.Dependency(typeof(Pelrevel.Droid.NotificationsInterface))]
namespace Pelrevel.Droid
{
    public class NotificationsInterface : INotificationsInterface
    {
        /// <summary>
        /// Is the app registered for notifications?
        /// </summary>
        public bool registeredForNotifications()
        {
            var notificationMan = NotificationManagerCompat.From(Android.App.Application.Context);
            bool enabled = notificationMan.AreNotificationsEnabled();
            return enabled;
        }
    }
}
