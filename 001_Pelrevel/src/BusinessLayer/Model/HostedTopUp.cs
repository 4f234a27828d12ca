/*
 * Carries a top-up request tied to an order: the order id, the tariff code, suffix and version,
 * and the access number.
 */
namespace Pelrevel.BusinessLayer.Model
{
    public class HostedTopUp
    {
        public string orderId { get; set; }
        public string tariffCode { get; set; }
        public string tariffSuffix { get; set; }
        public string tariffVersion { get; set; }
        public string accessNo { get; set; }
        public bool storeCardYN { get; set; }

        /// <summary>
        /// storeCardYN is optional and is false when omitted. Every other value must be passed in
        /// this order, and tariffVersion is a string here.
        /// </summary>
        public HostedTopUp(string orderId, string tariffCode, string tariffSuffix, string tariffVersion, string accessNo,
            bool storeCardYN = false)
        {
            this.orderId = orderId;
            this.tariffCode = tariffCode;
            this.tariffSuffix = tariffSuffix;
            this.tariffVersion = tariffVersion;
            this.accessNo = accessNo;
            this.storeCardYN = storeCardYN;
        }
    }
}
