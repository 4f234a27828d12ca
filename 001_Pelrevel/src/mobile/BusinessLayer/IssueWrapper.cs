/*
 * Wraps a list of IssueItem values, persisted as serialized text in IssuesBlobbed through the
 * TextBlob attribute.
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
using pelrevel.mobile.BusinessLayer.Model;

namespace pelrevel.mobile.BusinessLayer
{
    [Preserve(AllMembers = true)]
    public class IssueWrapper : BusinessEntityBase
    {
        [TextBlob("IssuesBlobbed")]
        public List<IssueItem> Issues { get; set; }
        public string IssuesBlobbed { get; set; }
    }
}
