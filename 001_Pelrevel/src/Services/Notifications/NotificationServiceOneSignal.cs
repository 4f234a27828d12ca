/*
 * Connects the app to OneSignal push notifications. Init registers the notification-opened
 * callback and starts the SDK, and Enable and Disable switch push on or off for a user. The
 * category tags last sent or received are saved as JSON in Xamarin.Essentials Preferences, so a
 * later update can tell which keys have gone and delete them from OneSignal. Init and Enable touch
 * the SDK's user data only when CoreSettings.Current.OneSignalSecret parses as a GUID.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using pelrevel.mobile;
using static pelrevel.mobile.BusinessLayer.Helper;
using Newtonsoft.Json;
using OneSignalSDK.Xamarin;
using Xamarin.Essentials;
using Pelrevel.Models;
using System.Diagnostics;

namespace Pelrevel.Services.Notifications
{
    class NotificationServiceOneSignal : INotificationService
    {
        /// <summary>
        /// Enable writes these two tags for the user; HandleOneSignalTagsReceived strips both, so
        /// only category tags are stored and compared.
        /// </summary>
        public static readonly string TagKeyUsername = "username";
        public static readonly string TagKeyGreetingName = "greeting-name";

        /// <summary>
        /// Turns push off and detaches the user by removing the external user id and the "user_id"
        /// tag; other tags stay on OneSignal.
        /// </summary>
        public void Disable()
        {
            Logger.Info("PelrevelApp", "OneSignal - Disable");
            OneSignal.Default.PushEnabled = false;
            OneSignal.Default.RemoveExternalUserId();
            OneSignal.Default.DeleteTag("user_id");
        }

        /// <summary>
        /// PushEnabled is set even when the secret is not a GUID, but the user id and tags are sent
        /// only when it is. After sending, the tags are read back and reconciled with the stored
        /// set; any failure along the way ends in the warning below without a reconcile.
        /// </summary>
        public async void Enable(string username, string greetingName)
        {
            Logger.Info("PelrevelApp", "OneSignal - Enable");
            OneSignal.Default.PushEnabled = true;
            if (Guid.TryParse(CoreSettings.Current.OneSignalSecret, out var guid))
            {
                try
                {
                    await OneSignal.Default.SetExternalUserId(username);
                    await OneSignal.Default.SendTag(TagKeyUsername, username);
                    await OneSignal.Default.SendTag(TagKeyGreetingName, greetingName);

                    var tags = await OneSignal.Default.GetTags();
                    HandleOneSignalTagsReceived(tags);
                }
                catch (Exception e)
                {
                    Logger.Warn("PelrevelApp", "OneSignal - Failed to set tag preferences: " + e.Message);
                }
            }
        }

        /// <summary>
        /// The latest App's callback: an App made again (a new activity) takes the place of the last one.
        /// </summary>
        static NotificationOpened opened;

        public void Init(NotificationOpened notificationOpened)
        {
            Logger.Info("PelrevelApp", "OneSignal - Initialise");
            // The SDK does not tell whether the app was already in front; App decides by its own state.
            if (opened == null)
            {
                // The handler is attached only while no callback is stored, so repeated Init calls
                // with a non-null callback do not stack handlers. The lambda reads the static
                // field when the event fires, so it calls the callback stored most recently.
                OneSignal.Default.NotificationOpened += result => opened(false, result.notification.additionalData);
            }
            opened = notificationOpened;
            var strGuid = CoreSettings.Current.OneSignalSecret;

            if (Guid.TryParse(strGuid, out var guid))
            {
                Console.WriteLine("String is a valid UUID");
                // The SDK is started and the user asked for push permission only for a GUID
                // secret; otherwise Init just logs, with the handler still attached.
                OneSignal.Default.Initialize(CoreSettings.Current.OneSignalSecret);
                OneSignal.Default.PromptForPushNotificationsWithUserResponse();
            }
            else
            {
                Console.WriteLine("String is not a valid UUID");
            }
        }

        public void ApplyNotificationPreferences(NotificationPreferences notificationPreferences)
        {
            var tagValueMap = new Dictionary<string, object>();
            // Each value is stored in its ToString form, so the saved JSON can be read back as a
            // string-to-string map.
            notificationPreferences.CategoryPreferences.ToList().ForEach(pair => { tagValueMap[pair.Key] = pair.Value.ToString(); });
            Logger.Debug("PelrevelApp", "OneSignal - Set tags: [" + string.Join(",", tagValueMap) + "]");

            OneSignal.Default.SendTags(tagValueMap);

            // Remove obsolete tags
            var previousTagValueMap = GetTagsFromPreferences();

            // The previous set is read before this save overwrites it. In the other order,
            // previous and current would match and no tag would be deleted.
            SaveTagsToPreferences(tagValueMap);

            DeleteObsoleteTags(previousTagValueMap, tagValueMap);
        }

        void HandleOneSignalTagsReceived(Dictionary<string, object> tags)
        {
            // A null or empty result leaves the stored set untouched, so nothing is deleted.
            if (tags == null || tags.Count == 0)
            {
                return;
            }
            
            Logger.Debug("PelrevelApp", "OneSignal - Tags retrieved: " + string.Join(",", tags));

            // Strip out our username and greeting name tags. Left with notification category preferences.
            var tagValueMap = tags.Where(pair => pair.Key != TagKeyUsername && pair.Key != TagKeyGreetingName).ToDictionary(x => x.Key, x => x.Value);

            // Compare to existing tag values to see if any values need updating
            var previousTagValueMap = GetTagsFromPreferences();

            SaveTagsToPreferences(tagValueMap);

            DeleteObsoleteTags(previousTagValueMap, tagValueMap);
        }

        /// <summary>
        /// Deletes the keys in the previous set that are absent from the current one. Example:
        /// previous {news, offers} and current {news} delete only offers. A null previous set
        /// deletes nothing.
        /// </summary>
        static void DeleteObsoleteTags(Dictionary<string, string> previousTagValueMap, Dictionary<string, object> currentTagValueMap)
        {
            if (previousTagValueMap != null)
            {
                var tagsToBeDeleted = previousTagValueMap.Where(pair => !currentTagValueMap.ContainsKey(pair.Key)).Select(pair => pair.Key).ToArray();
                if (tagsToBeDeleted != null && tagsToBeDeleted.Length > 0)
                {
                    Logger.Debug("PelrevelApp", "OneSignal - Deleting obsolete tags: [" + string.Join(",", tagsToBeDeleted) + "]");
                    OneSignal.Default.DeleteTags(tagsToBeDeleted);
                }
            }
        }

        static void SaveTagsToPreferences(Dictionary<string, object> tagValueMap)
        {
            // Save notification tags to persistent storage so we know how to update OneSignal
            var jsonString = JsonConvert.SerializeObject(tagValueMap);
            Preferences.Set("OneSignalTags", jsonString);
        }

        /// <summary>
        /// Returns null when the "NotificationSettings" key is absent or the JSON cannot be
        /// deserialised; callers then delete no tags.
        /// </summary>
        static Dictionary<string, string> GetTagsFromPreferences()
        {
            try
            {
                if (Preferences.ContainsKey("NotificationSettings"))
                {
                    return JsonConvert.DeserializeObject<Dictionary<string, string>>(Preferences.Get("OneSignalTags", null));
                }
            }
            catch (Exception e)
            {
                Logger.Warn("PelrevelApp", "OneSignal - Failed to retrieve tag preferences: " + e.Message);
            }
            return null;
        }
    }
}
