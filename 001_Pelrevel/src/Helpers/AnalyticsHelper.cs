using pelrevel.mobile.BusinessLayer;

namespace Pelrevel.Helpers
{
    /// <summary>
    /// Records app events such as hosted-payment failures. The App Center stand-in has no event
    /// tracking, so events go to the log.
    /// </summary>
    public static class AnalyticsHelper
    {
        public static void TrackEvent(string category, string eventName, string value)
        {
            Helper.Logger.Info(Constants.LogTag, "Analytics - " + category + " - " + eventName + ": " + value);
        }
    }
}
