/*
 * Caches a whole server response as one SQLite row. Each structured property is marked TextBlob
 * and paired with the named Blobbed string column, which SQLiteNetExtensions serializes it into.
 * locale, newAlert and responseCode are plain columns. The dynamic members take whatever JSON
 * shape arrives, and nothing here checks that structure.
 */
using pelrevel.mobile.BusinessLayer.Contracts;
using Newtonsoft.Json.Linq;
using SQLite;
using SQLiteNetExtensions.Attributes;
using System.Collections.Generic;

namespace pelrevel.mobile.BusinessLayer.Model
{
    [Preserve(AllMembers = true)]
    public class RawResponse : BusinessEntityBase
    {
        [TextBlob("childServicesBlobbed")]
        public dynamic childServices { get; set; }
        public string childServicesBlobbed { get; set; }

        [TextBlob("topLevelServicesBlobbed")]
        public List<TopLevelService> topLevelServices { get; set; }

        public string topLevelServicesBlobbed { get; set; }
        public string locale { get; set; }

        [TextBlob("messagesBlobbed")]
        public List<dynamic> messages { get; set; }
        public string messagesBlobbed { get; set; }
        public bool newAlert { get; set; }
        public int responseCode { get; set; }

        [TextBlob("applicabilityGrantsBlobbed")]
        public dynamic applicabilityGrants { get; set; }

        public string applicabilityGrantsBlobbed { get; set; }

        [TextBlob("contextBlobbed")]
        public dynamic context { get; set; }

        public string contextBlobbed { get; set; }
    }
}
