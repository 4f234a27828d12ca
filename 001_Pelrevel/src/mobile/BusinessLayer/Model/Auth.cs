/*
 * Stores an authentication result with its status code and name, plus a Token saved as SQLite text
 * in TokenBlobbed.
 */
using SQLiteNetExtensions.Attributes;
using Xamarin.Forms.Internals;

namespace pelrevel.mobile.BusinessLayer.Model
{
    using pelrevel.mobile.BusinessLayer.Contracts;

    [Preserve(AllMembers = true)]
    public class Auth : BusinessEntityBase
    {
        public int statusCode { get; set; }

        [TextBlob("TokenBlobbed")]
        public Token Token { get; set; }
        public string TokenBlobbed { get; set; }
        public string Name { get; set; }
    }
}
