using System.Collections.Generic;
using Xamarin.Forms.Internals;

namespace pelrevel.mobile.BusinessLayer
{
    /// <summary>
    /// The payment-code to image table, read with XmlSerializer from the embedded resource
    /// Pelrevel.PaymentCode.config.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class PaymentCodeConfig
    {
        public List<PaymentCode> paymentCodeList { get; set; }
    }

    [Preserve(AllMembers = true)]
    public class PaymentCode
    {
        public string Code { get; set; }
        public string ImageName { get; set; }
    }
}
