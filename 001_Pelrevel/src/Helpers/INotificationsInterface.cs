/*
 * Asks the platform whether the app is registered for notifications.
 */
namespace Pelrevel.Helpers
{
    public interface INotificationsInterface
    {
        bool registeredForNotifications();
    }
}
