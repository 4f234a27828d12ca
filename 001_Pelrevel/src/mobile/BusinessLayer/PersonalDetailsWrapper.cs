/*
 * Wraps PersonalDetails so the whole object persists as serialized text in UserBlobbed.
 */
using pelrevel.mobile.BusinessLayer.Contracts;
using Newtonsoft.Json;
using SQLiteNetExtensions.Attributes;
using Xamarin.Forms.Internals;

namespace pelrevel.mobile.BusinessLayer
{
    [Preserve(AllMembers = true)]
    public class PersonalDetailsWrapper : BusinessEntityBase
    {
        [TextBlob("UserBlobbed")]
        public PersonalDetails User { get; set; }
        public string UserBlobbed { get; set; }
    }
}
