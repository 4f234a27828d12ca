/*
 * Builds the default notification-preference tree used by the settings screen: three groups
 * (bills, contracts, orders), each with a localized header and description and a list of
 * per-category toggles identified by a tag string. Every group and every category starts enabled.
 * Each call to GetNotificationSettings creates all objects anew, so callers get an independent
 * copy to edit.
 */
using Pelrevel.ResX;
using System.Collections.Generic;

namespace Pelrevel.Models
{
    public class NotificationCategory
    {
        /// <summary>
        /// Display text for the toggle, read from localized resources.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Language-independent preference key such as "pref-bill-ready", unlike Name, which
        /// changes with the resources.
        /// </summary>
        public string TagName { get; set; }
        public bool IsEnabled { get; set; }
    }

    public class NotificationItem
    {
        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Group-level switch kept separately from each category's IsEnabled.
        /// </summary>
        public bool IsItemEnabled { get; set; }

        public List<NotificationCategory> NotificationCategories { get; set; }
    }    
    
    public static class NotificationSettings
    {
        /// <summary>
        /// Returns new lists on every call, so changing a returned toggle does not affect later
        /// results.
        /// </summary>
        public static List<NotificationItem> GetNotificationSettings()
        {
            return new List<NotificationItem>{
                new NotificationItem
                {
                    // Resource strings are read when the list is built, so they reflect the
                    // resource culture at that moment.
                    Name = AppResources.NotifBillHeader,
                    Description = AppResources.NotifBillHeaderDescription,
                    IsItemEnabled = true,
                    NotificationCategories = new List<NotificationCategory>
                    { new NotificationCategory{Name=AppResources.NotifBillReady,TagName="pref-bill-ready",IsEnabled=true },
                            new NotificationCategory{Name=AppResources.NotifBillOverdue,TagName="pref-bill-being-overdue",IsEnabled=true },
                            new NotificationCategory{Name=AppResources.NotifBillNearOverdue,TagName="pref-bill-being-nearly-overdue",IsEnabled=true }
                    }},
                new NotificationItem
                {
                    Name = AppResources.NotifContractHeader,
                    Description = AppResources.NotifContractHeaderDescription,
                    IsItemEnabled = true,
                    NotificationCategories = new List<NotificationCategory>
                    { new NotificationCategory{Name=AppResources.NotifContractEnded, TagName="pref-contract-ended", IsEnabled=true},
                            new NotificationCategory{Name=AppResources.NotifContractNearended, TagName="pref-contract-nearly-ended", IsEnabled=true},

                    }
                },
                new NotificationItem
                {
                    Name = AppResources.NotifOrdersHeader,
                    Description = AppResources.NotifOredersHeaderDescription,
                    IsItemEnabled = true,
                    NotificationCategories = new List<NotificationCategory>
                    { new NotificationCategory{Name=AppResources.NotifNewOrder, TagName="pref-new-order", IsEnabled=true },
                        new NotificationCategory{Name=AppResources.NotifOrderUpdates, TagName="pref-order-updates", IsEnabled=true },
                    }
                }
            };
        }
    }
}
