/*
 * Network settings reply with its response code and messages, the messages stored as a SQLite text
 * blob.
 */
using System.Collections.Generic;
using pelrevel.mobile.BusinessLayer.Contracts;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace pelrevel.mobile.BusinessLayer.Model
{
    [Preserve(AllMembers = true)]
    public class NetworkSetting : BusinessEntityBase
    {
        public int responseCode { get; set; }

        [TextBlob("messagesBlobbed")]
        public List<object> messages { get; set; }
        public string messagesBlobbed { get; set; }

        /// <summary>
        /// Excluded from the SQLite table by Ignore.
        /// </summary>
        [Ignore]
        public RawResponse rawResponse { get; set; }
    }
}
