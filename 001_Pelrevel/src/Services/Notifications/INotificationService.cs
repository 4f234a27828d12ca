/*
 * Enables, disables and configures push notifications for a user. Init receives a
 * NotificationOpened callback, whose arguments tell whether the app had focus and carry the
 * notification's key/value data.
 */
using Pelrevel.Helpers;
using Pelrevel.Models;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System.Collections.Generic;

namespace Pelrevel.Services.Notifications
{
    internal interface INotificationService
    {
        void Init(NotificationOpened notificationOpened);
        void Enable(string username, string greetingName);
        void Disable();
        void ApplyNotificationPreferences(NotificationPreferences notificationPreferences);
    }

    public delegate void NotificationOpened(bool appHasFocus, System.Collections.Generic.IDictionary<string, object> notificationData);
}
