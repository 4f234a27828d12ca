/*
 * Carries a gifted boost request with no order id: tariff code, suffix and numeric version, the
 * recipient access number, donor details and message, and three payment flags for credit, loyalty
 * points and invoice.
 */
using pelrevel.mobile.BusinessLayer.Contracts;
using SQLite;

namespace Pelrevel.BusinessLayer.Model
{
    [Preserve(AllMembers = true)]
    public class PostBoostUpForGifting
    {
        public string tariffCode { get; set; }
        public string tariffSuffix { get; set; }
        /// <summary>
        /// This is an int here, while the hosted top-up and gifting types hold the version as a
        /// string.
        /// </summary>
        public int tariffVersion { get; set; }
        public string accessNo { get; set; }
        public bool byCredit { get; set; }
        public string donorAccountNo { get; set; }
        public string donorAccessNo { get; set; }
        public bool donorPrepaidYN { get; set; }
        public string giftMessageText { get; set; }

        public bool byLoyaltyPoints { get; set; }

        public bool byInvoice { get; set; }

        /// <summary>
        /// The parameter order differs from the properties, with donorPrepaidYN before
        /// donorAccessNo. byLoyaltyPoints and byInvoice are optional and are false when omitted.
        /// </summary>
        public PostBoostUpForGifting(string tariffCode, string tariffSuffix, int tariffVersion, string accessNo, bool byCredit, string donorAccountNo, bool donorPrepaidYN, string donorAccessNo, string giftMessageText, bool byLoyaltyPoints = false, bool byInvoice = false)
        {
            this.tariffCode = tariffCode;
            this.tariffSuffix = tariffSuffix;
            this.tariffVersion = tariffVersion;
            this.accessNo = accessNo;
            this.byCredit = byCredit;
            this.donorAccountNo = donorAccountNo;
            this.donorPrepaidYN = donorPrepaidYN;
            this.donorAccessNo = donorAccessNo;
            this.giftMessageText = giftMessageText;

            this.byLoyaltyPoints = byLoyaltyPoints;
            this.byInvoice = byInvoice;
        }
        
    }
}
