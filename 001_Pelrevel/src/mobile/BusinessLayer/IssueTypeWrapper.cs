/*
 * Wraps a list of IssueType values so SQLiteNetExtensions stores it serialized in the
 * IssuesBlobbed text column.
 */
using System.Collections.Generic;
using System.Net.Http;
using pelrevel.mobile.BusinessLayer.Contracts;
using Xamarin.Essentials;
using Newtonsoft.Json;
using Pelrevel.Helpers;
using Xamarin.Forms;
using SQLiteNetExtensions.Attributes;
using Xamarin.Forms.Internals;

namespace pelrevel.mobile.BusinessLayer
{
    [Preserve(AllMembers = true)]
    public class IssueTypeWrapper : BusinessEntityBase
    {
        [TextBlob("IssuesBlobbed")]
        public List<IssueType> IssueTypes { get; set; }
        public string IssuesBlobbed { get; set; }
    }
}
