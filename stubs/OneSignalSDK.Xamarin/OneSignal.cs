// Stand-in for the OneSignalSDK.Xamarin push-service package, which no registry here serves.
// A plain push service kept in memory: it keeps the external user id and the tags it is given
// and returns them from GetTags, and tells the app when the user opens a notification. Nothing is sent anywhere.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using OneSignalSDK.Xamarin.Core;

namespace OneSignalSDK.Xamarin
{
    public class OneSignal
    {
        public static OneSignal Default { get; } = new OneSignal();

        private readonly Dictionary<string, object> tags = new Dictionary<string, object>();

        public string AppId { get; private set; }
        public bool PushEnabled { get; set; }
        public string ExternalUserId { get; private set; }

        public delegate void NotificationOpenedDelegate(NotificationOpenedResult result);

        public event NotificationOpenedDelegate NotificationOpened;

        /// <summary>The user opens a notification carrying <paramref name="additionalData"/>, as the push service delivers it.</summary>
        public void Open(Dictionary<string, object> additionalData) =>
            NotificationOpened?.Invoke(new NotificationOpenedResult { notification = new Notification { additionalData = additionalData } });

        public void Initialize(string appId) => AppId = appId;

        public Task<bool> PromptForPushNotificationsWithUserResponse() => Task.FromResult(true);

        public Task<bool> SetExternalUserId(string externalId)
        {
            ExternalUserId = externalId;
            return Task.FromResult(true);
        }

        public Task<bool> RemoveExternalUserId()
        {
            ExternalUserId = null;
            return Task.FromResult(true);
        }

        public Task<bool> SendTag(string key, string value) => SendTags(new Dictionary<string, object> { { key, value } });

        public Task<bool> SendTags(IDictionary<string, object> values)
        {
            lock (tags)
            {
                foreach (var pair in values)
                    tags[pair.Key] = pair.Value;
            }
            return Task.FromResult(true);
        }

        public Task<bool> DeleteTag(string key) => DeleteTags(new[] { key });

        public Task<bool> DeleteTags(string[] keys)
        {
            lock (tags)
            {
                foreach (var key in keys)
                    tags.Remove(key);
            }
            return Task.FromResult(true);
        }

        public Task<Dictionary<string, object>> GetTags()
        {
            lock (tags)
                return Task.FromResult(tags.ToDictionary(pair => pair.Key, pair => pair.Value));
        }
    }
}

namespace OneSignalSDK.Xamarin.Core
{
    public sealed class NotificationOpenedResult
    {
        public Notification notification;
    }

    public sealed class Notification
    {
        public Dictionary<string, object> additionalData;
    }
}
