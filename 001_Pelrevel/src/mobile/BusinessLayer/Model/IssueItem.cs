/*
 * Support issue as received from the API: type, state flags, related identifier, raised and
 * last-updated values as longs, and its replies.
 */
using System.Collections.Generic;
using Xamarin.Forms.Internals;

namespace pelrevel.mobile.BusinessLayer.Model
{
    using Pelrevel.BusinessLayer.Model;
    using Newtonsoft.Json;

    [Preserve(AllMembers = true)]
    public class IssueItem
    {
        public long id { get; set; }

        public List<ReplyItem> replies { get; set; } // NULLABLE LIST
        public bool open { get; set; }
        public bool allowActions { get; set; }
        public bool allowReading { get; set; }
        public bool serviceRelated { get; set; }
        public string relatedId { get; set; }
        public string typeDesc { get; set; }
        public string typeCode { get; set; }
        public long raisedOnDt { get; set; }
        public long lastUpdatedDt { get; set; }
        /// <summary>
        /// REQUIRED FOR DESERIALIZATION
        /// </summary>
        [JsonConstructor]
        public IssueItem(long id, string typeDesc, string typeCode, long raisedOnDt, long lastUpdatedDt,
                List<ReplyItem> replies, bool open, bool allowActions, bool allowReading, bool serviceRelated,
                string relatedId)
        {
            // Each parameter is copied unchanged into the property of the same name, so a missing
            // JSON key leaves that property at its default (0, false or null).
            this.id = id;
            this.typeDesc = typeDesc;
            this.raisedOnDt = raisedOnDt;
            this.replies = replies;
            this.open = open;
            this.serviceRelated = serviceRelated;
            this.relatedId = relatedId;
            this.typeCode = typeCode;
            this.lastUpdatedDt = lastUpdatedDt;
            this.allowActions = allowActions;
            this.allowReading = allowReading;
        }
    }
}
