/*
 * Carries usage filter settings: an optional date range, roaming locations, origins and inactive
 * filters. The constructor builds them from JSON, and SQLite-Net Extensions stores the TextBlob
 * lists as text in their paired string columns.
 */
using System;
using System.Collections.Generic;

using SQLite;
using SQLiteNetExtensions.Attributes;
using Newtonsoft.Json;

namespace Pelrevel.BusinessLayer.Model
{
    [SQLite.Preserve(AllMembers = true)]
    public class UsageFilterOptions
    {
        public DateTime? StartDatePreset { get; set; }
        public DateTime? EndDatePreset { get; set; }
        public List<string> RoamingLocations { get; set; }

        public string RoamingLocationsBlobbed { get; set; }

        [TextBlob("InactiveFiltersBlobbed")]
        public List<string> InactiveFilters { get; set; }
        public string InactiveFiltersBlobbed { get; set; }

        [TextBlob("OriginsBlobbed")]
        public List<string> Origins { get; set; }
        public string OriginsBlobbed { get; set; }

        /// <summary>
        /// Json.NET uses this constructor and matches arguments to JSON properties by name, so
        /// dates arrive as nullable longs.
        /// </summary>
        [JsonConstructor]
        public UsageFilterOptions(List<string> origins, List<string> roamingLocations, long? startDatePreset, long? endDatePreset,
            List<string> inactiveFilters)
        {
            // A null list skips assignment, so the property keeps its default of null.
            if (roamingLocations != null)
            {
                RoamingLocations = roamingLocations;
            }
            if (origins != null)
            {
                Origins = origins;
            }
            if (startDatePreset != null)
            {
                // Helper.DateTimeFromJava converts the number; a missing value leaves the preset
                // null.
                StartDatePreset = pelrevel.mobile.BusinessLayer.Helper.DateTimeFromJava((long)startDatePreset);
            }
            if (endDatePreset != null)
            {
                EndDatePreset = pelrevel.mobile.BusinessLayer.Helper.DateTimeFromJava((long)endDatePreset);

            }
            // This assignment has no guard, but a null argument gives the same null result as the
            // guarded lists.
            InactiveFilters = inactiveFilters;
        }
    }
}
