/*
 * Carries a gifted top-up tied to an order: the tariff and the recipient access number, the
 * donor's account, access number and prepaid flag, a gift message, and flags for paying by credit
 * and for storing the card.
 */
namespace Pelrevel.BusinessLayer.Model
{
    public class HostedTopupForGifting
    {
        public string orderId { get; set; }
        public string tariffCode { get; set; }
        public string tariffSuffix { get; set; }
        public string tariffVersion { get; set; }
        public string accessNo { get; set; }
        public string donorAccountNo { get; set; }
        public string donorAccessNo { get; set; }
        public bool donorPrepaidYN { get; set; }
        public string giftMessage { get; set; }
        public bool storeCardYN { get; set; }
        public bool byCredit { get; set; }

        /// <summary>
        /// The parameters are not in property order: byCredit follows accessNo, donorPrepaidYN
        /// comes before donorAccessNo, and storeCardYN has no default, so positional callers must
        /// follow this list exactly.
        /// </summary>
        public HostedTopupForGifting(string orderId, string tariffCode, string tariffSuffix, string tariffVersion,
            string accessNo,
            bool byCredit, string donorAccountNo, bool donorPrepaidYN, string donorAccessNo, string giftMessageText,
            bool storeCardYN)
        {
            this.orderId = orderId;
            this.tariffCode = tariffCode;
            this.tariffSuffix = tariffSuffix;
            this.tariffVersion = tariffVersion;
            this.accessNo = accessNo;

            this.donorAccountNo = donorAccountNo;
            this.donorAccessNo = donorAccessNo;
            this.donorAccountNo = donorAccountNo;
            this.donorPrepaidYN = donorPrepaidYN;
            this.donorAccessNo = donorAccessNo;
            // The message arrives as giftMessageText but is stored in giftMessage.
            giftMessage = giftMessageText;
            this.byCredit = byCredit;

            this.storeCardYN = storeCardYN;
        }
    }
}
