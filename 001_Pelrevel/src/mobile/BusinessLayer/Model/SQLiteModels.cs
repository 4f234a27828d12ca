/*
 * Token holds a session token and a service-only flag and builds an encoded auth string; TableName
 * carries a single name.
 */
using System;
using System.Text;
using Xamarin.Forms.Internals;

namespace pelrevel.mobile.BusinessLayer.Model
{
    [Preserve(AllMembers = true)]
    public class Token
    {
        public string token { get; set; }
        public string serviceOnlyFlag { get; set; }

        /// <summary>
        /// True only for the exact string "1"; "true" or " 1" give false.
        /// </summary>
        public bool ServiceAccessOnly { get { return serviceOnlyFlag == "1"; } }

        public string GetAuthString()
        {
            // Adds a colon and Base64-encodes the UTF-8 bytes: "abc" becomes "abc:", which becomes
            // "YWJjOg==".
            var tokenString = token + ":";
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(tokenString));
        }
    }

    [Preserve(AllMembers = true)]
    public class TableName
    {
        public TableName()
        { }

        public string Name { set; get; }
    }
}
