/*
 * Wraps a list of payments and a single payment card, each serialized into its own text column for
 * storage.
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
    public class PaymentItemWrapper : BusinessEntityBase
    {
        [TextBlob("PaymentsBlobbed")]
        public List<PaymentItem> Payments { get; set; }
        public string PaymentsBlobbed { get; set; }

        [TextBlob("PaymentCardBlobbed")]
        public PaymentCard paymentCard { get; set; }
        public string PaymentCardBlobbed { get; set; }
    }
}
