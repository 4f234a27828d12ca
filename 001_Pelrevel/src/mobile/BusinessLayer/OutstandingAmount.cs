/*
 * A BusinessEntityBase carrying a decimal amount and a currency string, with no behaviour of its
 * own.
 */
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
    public class OutstandingAmount : BusinessEntityBase
    {
        public decimal Amount { get; set; }
        public string Currency { get; set; }
    }
}
