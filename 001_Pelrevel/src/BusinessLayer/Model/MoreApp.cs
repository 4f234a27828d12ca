/*
 * Stores a list of third-party apps for local persistence. MoreApp blobs its list into
 * thirdPartyAppsBlobbed, and each ThirdPartyApp blobs its Android and iOS entries into their own
 * text columns. As a result, the nested data lands in SQLite as text rather than as related
 * tables.
 */
using System.Collections.Generic;
using pelrevel.mobile.BusinessLayer.Contracts;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace Pelrevel.BusinessLayer.Model
{
    [Preserve(AllMembers = true)]
    public class MoreApp : BusinessEntityBase
    {
        [TextBlob("thirdPartyAppsBlobbed")]
        public List<ThirdPartyApp> thirdPartyApps { get; set; }
        public string thirdPartyAppsBlobbed { get; set; }
    }

    [Preserve(AllMembers = true)]
    public class ThirdPartyApp : BusinessEntityBase
    {
        public string name { get; set; }
        public string imageUrl { get; set; }
        public string promoted { get; set; }
        public string promotionImageUrl { get; set; }
        public int seqNo { get; set; }
        /// <summary>
        /// Each platform entry is held separately, so one app can carry both an Android package
        /// name and an iOS bundle id, each with its own URL.
        /// </summary>
        [TextBlob("moreAndroidAppBlobbed")]
        public MoreAndroidApp android { get; set; }
        public string moreAndroidAppBlobbed { get; set; }
        [TextBlob("moreIOSAppBlobbed")]
        public MoreIOSApp iOS { get; set; }
        public string moreIOSAppBlobbed { get; set; }
    }

    [Preserve(AllMembers = true)]
    public class MoreAndroidApp : BusinessEntityBase
    {
        public string packageName { get; set; }
        public string appUrl { get; set; }
    }

    [Preserve(AllMembers = true)]
    public class MoreIOSApp : BusinessEntityBase
    {
        public string appBundleId { get; set; }
        public string appUrl { get; set; }
    }
}
