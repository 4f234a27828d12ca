/*
 * Keeps the user's notification choices in step with the configured notification groups and passes
 * them to the push service. The choices are held as one JSON blob in Xamarin.Essentials
 * preferences. Each setter reads that blob, changes it, saves it and applies it, while
 * UpdateAndGetNotificationSettings merges the blob into fresh configuration and rewrites it from
 * the result. The push service is created per instance and is null when the feature switch is off.
 * In that case Init, Enable, Disable and applying do nothing, but preferences are still read and
 * saved.
 */
using System;
using System.Collections.Generic;
using pelrevel.mobile.BusinessLayer;
using pelrevel.mobile.BusinessLayer.Model;
using Pelrevel.BusinessLayer;
using Pelrevel.Helpers;
using Pelrevel.Models;
using Pelrevel.Services.Notifications;
using static pelrevel.mobile.BusinessLayer.Helper;
using Newtonsoft.Json;
using SQLite;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Pelrevel.BusinessLayer
{
    public class NotificationsManager
    {
        /// <summary>
        /// This is read once, when the class is first used. The comparison is case-sensitive, so
        /// any value other than exactly On leaves the service null for every instance.
        /// </summary>
        private static readonly bool NotificationsOn = CoreSettings.Current.FuncSwitchNotificationsOnOff.Equals("On");

        private INotificationService notificationService;

        public NotificationsManager()
        {
            notificationService = CreateNotificationService();
        }

        public void Init(NotificationOpened notificationOpened)
        {
            if (notificationService == null)
                return;

            Logger.Info("PelrevelApp", "NotificationsManager - Init");

            notificationService.Init(notificationOpened);
        }

		public void Enable(string username, PersonalDetails personalDetails)
		{
		    if (notificationService == null)
		        return;

			Logger.Info("PelrevelApp", "NotificationsManager - Enable");

			// A null personalDetails passes a null name instead of throwing.
			notificationService.Enable(username, personalDetails?.GetName());

			// Enabling also reruns the config merge, so the saved choices reach the service right
			// after enabling.
			UpdateAndGetNotificationSettings();
		}

        public void Disable()
        {
            if (notificationService == null)
                return;

            Logger.Info("PelrevelApp", "NotificationsManager - Disable");

            notificationService.Disable();
        }

        public static bool isNotificationPermissionGranted()
        {
            try
            {
                return DependencyService.Get<INotificationsInterface>().registeredForNotifications();
            }
            catch (Exception)
            {
                // Any failure to resolve or call the platform check counts as granted, so callers
                // never see an exception from this method.
                return true;
            }
        }

        public List<NotificationGroup> UpdateAndGetNotificationSettings()
        {
            Logger.Debug("PelrevelApp", "NotificationsManager - Getting preferences");
            var notificationPreferences = GetNotficationPreferences();

            Logger.Debug("PelrevelApp", "NotificationsManager - Getting configuration");
            var config = GetNotficationConfig();

            // This is also null when the config holds no groups, and the stored preferences are
            // then left untouched.
            if (config == null)
            {
                Logger.Warn("PelrevelApp", "NotificationsManager - Configuration not available");
                return null;
            }

            // Update configuration with users preferences
            UpdateConfigWithPreferences(config, notificationPreferences);

            // Save new preferences == updated config
            notificationPreferences = CreatePreferencesFromConfig(config);
            // Saving the rebuilt set drops stored entries for groups or categories no longer in
            // the config. It also adds entries for new ones with their config values.
            SaveNotificationPreferences(notificationPreferences);

            // Apply notifications config
            ApplyNotificationPreferences(notificationPreferences);

            return config;
        }

        /// <summary>
        /// Sets the group and every listed category tag to the same value, then saves and applies.
        /// The config list is not changed, so it reflects this only after the next
        /// UpdateAndGetNotificationSettings.
        /// </summary>
        public void SetGroupPreference(string groupName, List<string> categoryTagNames, bool enabled)
        {
            var preferences = GetNotficationPreferences();

            // Update group
            preferences.GroupPreferences[groupName] = enabled;

            // Update each category related to group
            categoryTagNames.ForEach(n => preferences.CategoryPreferences[n] = enabled);

            SaveNotificationPreferences(preferences);

            // Apply notifications config
            ApplyNotificationPreferences(preferences);
        }

        /// <summary>
        /// Changes a single category tag and leaves its group's stored value alone, so a category
        /// can be on while its group is off.
        /// </summary>
        public void SetCategoryPreference(string categoryTagName, bool enabled)
        {
            var preferences = GetNotficationPreferences();

            // Update category
            preferences.CategoryPreferences[categoryTagName] = enabled;

            SaveNotificationPreferences(preferences);

            // Apply notifications config
            ApplyNotificationPreferences(preferences);
        }

        private static INotificationService CreateNotificationService()
        {
            if (NotificationsOn)
            {
                Logger.Info("PelrevelApp", "NotificationsManager - Using OneSignal notifications service");
                return new NotificationServiceOneSignal();
            }

            {
                Logger.Info("PelrevelApp", "NotificationsManager - Notifications feature is off");
                return null;
            }
        }

        /// <summary>
        /// A stored value overrides the config only where its key exists; otherwise the config's
        /// own flag stands. For example, a stored group false with a stored category true keeps the
        /// group off and that category on. A stored group true forces all its categories on,
        /// whatever was stored for them.
        /// </summary>
        private static void UpdateConfigWithPreferences(List<NotificationGroup> config, NotificationPreferences preferences)
        {
            foreach (var group in config)
            {
                // Update each group with the users preference
                if (preferences.GroupPreferences.TryGetValue(group.Name, out var groupEnabled))
                {
                    group.GroupEnabled = groupEnabled;
                }

                // Update each category for a group with the users preference
                foreach (var category in group.NotificationCategories)
                {
                    // Only check user preferences if the group is disabled
                    if (group.GroupEnabled || string.IsNullOrWhiteSpace(category.Name))
                    {
                        // A category with a blank Name also follows its group even when the group
                        // is off. Stored lookups, however, are keyed by TagName.
                        category.CategoryEnabled = group.GroupEnabled;
                        continue;
                    }

                    if (preferences.CategoryPreferences.TryGetValue(category.TagName, out var categoryEnabled))
                    {
                        category.CategoryEnabled = categoryEnabled;
                    }
                }
            }
        }

        /// <summary>
        /// Groups are keyed by Name and categories by TagName. If two entries share a key, the
        /// later one's value is kept.
        /// </summary>
        private static NotificationPreferences CreatePreferencesFromConfig(List<NotificationGroup> config)
        {
            var preferences = new NotificationPreferences();
            foreach (var group in config)
            {
                preferences.GroupPreferences[group.Name] = group.GroupEnabled;

                foreach (var category in group.NotificationCategories)
                {
                    preferences.CategoryPreferences[category.TagName] = category.CategoryEnabled;
                }
            }

            return preferences;
        }

        private NotificationPreferences GetNotficationPreferences()
        {
            try
            {
                if (Xamarin.Essentials.Preferences.ContainsKey("NotificationSettings"))
                {
                    return JsonConvert.DeserializeObject<NotificationPreferences>(
                        Xamarin.Essentials.Preferences.Get(
                            "NotificationSettings", null));
                }
            }
            catch (Exception e)
            {
                Logger.Warn("PelrevelApp", "NotificationsManager - Failed to retrieve existing notification preferences: " + e.Message);
            }

            // A missing key, or stored text that fails to deserialize, falls back to a new empty
            // preferences object.
            return new NotificationPreferences();
        }

        private void SaveNotificationPreferences(NotificationPreferences preferences)
        {
            Xamarin.Essentials.Preferences.Set("NotificationSettings", JsonConvert.SerializeObject(preferences));
        }

        private static List<NotificationGroup> GetNotficationConfig()
        {
            var config = BusinessManager.GetConfig(true);

            if (config?.NotificationSettings != null && config.NotificationSettings.Count > 0)
            {
                return config.NotificationSettings;
            }

            return null;
        }

        private void ApplyNotificationPreferences(NotificationPreferences notificationPreferences)
        {
            if (notificationService == null)
                return;

            Logger.Debug("PelrevelApp", "NotificationsManager - Apply notification preferences: " + notificationPreferences);
            notificationService.ApplyNotificationPreferences(notificationPreferences);
        }

    }
}
