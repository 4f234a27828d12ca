/*
 * Holds group and category preference flags in two dictionaries.
 */
using System.Collections.Generic;

namespace Pelrevel.Models {
    public class NotificationPreferences {
        public IDictionary<string, bool> GroupPreferences { get; }
        public IDictionary<string, bool> CategoryPreferences { get; }

        /// <summary>
        /// Both dictionaries are created empty here and have no setter, so they are never null.
        /// </summary>
        public NotificationPreferences() {
            GroupPreferences = new Dictionary<string, bool>();
            CategoryPreferences = new Dictionary<string, bool>();
        }

        public override string ToString() {
            // Each entry prints as its KeyValuePair, such as "[a, True]".
            return $"{nameof(NotificationPreferences)}[{nameof(GroupPreferences)} = [{string.Join(",", GroupPreferences)}], {nameof(CategoryPreferences)} = [{string.Join(",", CategoryPreferences)}]";
        }
    }
}
