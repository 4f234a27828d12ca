using System.Collections.Generic;
using Microsoft.AppCenter.Analytics;

namespace Pelrevel.Helpers
{
    /// <summary>
    /// Records app events such as hosted-payment failures with App Center Analytics: the event is named by its
    /// category, and the value is kept under the event's name.
    /// </summary>
    public static class AnalyticsHelper
    {
        public static void TrackEvent(string category, string eventName, string value)
        {
            Analytics.TrackEvent(category, new Dictionary<string, string> { { eventName, value } });
        }
    }
}
