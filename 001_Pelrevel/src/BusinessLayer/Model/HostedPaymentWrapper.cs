/*
 * A storable entity that holds the parts of a hosted payment page: its HTML, the order id, a
 * success indicator, a URL and signed data.
 */
using pelrevel.mobile.BusinessLayer.Contracts;

namespace Pelrevel.BusinessLayer.Model
{
    public class HostedPaymentWrapper : BusinessEntityBase
    {
        public string HostedPageHTML { get; set; }
        public string OrderId { get; set; }
        public string SuccessIndicator { get; set; }
        public string CyberSourceUrl { get; set; }
        public string SignedData { get; set; }
    }
}
