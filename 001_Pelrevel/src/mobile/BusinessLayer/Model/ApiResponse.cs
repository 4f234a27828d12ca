/*
 * Generic API reply: responseCode starts at 1 until deserialization overwrites it, alongside a
 * list of Message entries.
 */
using System.Collections.Generic;
using pelrevel.mobile.BusinessLayer.Contracts;
using Xamarin.Forms.Internals;

namespace pelrevel.mobile.BusinessLayer.Model
{
    [Preserve(AllMembers = true)]
    public class ApiResponse : BusinessEntityBase
    {
        public int responseCode { get; set; } = 1;
        public List<Message> messages { get; set; }
    }
}
