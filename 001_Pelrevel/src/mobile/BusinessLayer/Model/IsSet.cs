/*
 * Stores one value in several typed slots (int, bool and double, plus currency and date as
 * dynamic) with an int variantType alongside. TextBlob serializes the dynamic slots into their
 * matching Blobbed string columns, and only IntValue has an explicit JSON name.
 */
using pelrevel.mobile.BusinessLayer.Contracts;
using Newtonsoft.Json;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace pelrevel.mobile.BusinessLayer.Model
{
    [Preserve(AllMembers = true)]
    public class IsSet : BusinessEntityBase
    {
        [JsonProperty("intValue")] public int IntValue { get; set; }
        public bool booleanValue { get; set; }

        [TextBlob("currencyValueBlobbed")]
        public dynamic currencyValue { get; set; }

        public string currencyValueBlobbed { get; set; }

        [TextBlob("dateValueBlobbed")]
        public dynamic dateValue { get; set; }

        public string dateValueBlobbed { get; set; }
        public double doubleValue { get; set; }

        public int variantType { get; set; }
    }
}
