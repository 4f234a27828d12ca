/*
 * Stores one saved payment card as a SQLite entity keyed by the inherited Id. Every card field,
 * including number and expiry, is a plain string that is not formatted or checked here.
 */
using pelrevel.mobile.BusinessLayer.Contracts;
using Xamarin.Forms.Internals;

namespace pelrevel.mobile.BusinessLayer.Model
{
    [Preserve(AllMembers = true)]
    public class PaymentCard : BusinessEntityBase
    {
        public string cardNo { get; set; }
        public string cardName { get; set; }
        public string cardType { get; set; }
        public string expDate { get; set; }
        public string cardUID { get; set; }
        public string billingAgreementId { get; set; }
    }
}
