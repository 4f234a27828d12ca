/*
 * Holds an issue type code and its description. Json.NET creates it through the constructor;
 * IssueTypeWrapper stores a list of these.
 */
using System.Net.Http;
using pelrevel.mobile.BusinessLayer.Contracts;
using Xamarin.Essentials;
using Newtonsoft.Json;
using Pelrevel.Helpers;
using Xamarin.Forms;
using SQLiteNetExtensions.Attributes;
using Xamarin.Forms.Internals;
using System.Resources;
using pelrevel.mobile.BusinessLayer.Model;

namespace pelrevel.mobile.BusinessLayer
{
    [Preserve(AllMembers = true)]
    public class IssueType : BusinessEntityBase
    {
        public string Code { get; set; }
        public string Description { get; set; }

        [JsonConstructor]
        public IssueType(string code, string description)
        {
            Code = code;
            Description = description;
        }
    }
}
