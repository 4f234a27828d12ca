/*
 * Holds a tariff code, suffix and version, an access number and payment flags in one object, all
 * filled by the constructor.
 */
using Xamarin.Forms.Internals;

namespace pelrevel.mobile.BusinessLayer.Model
{
    [Preserve(AllMembers = true)]
    public class PostBoostUp
    {
        public string tariffCode { get; set; }

        public string tariffSuffix { get; set; }

        public int tariffVersion { get; set; }

        public string accessNo { get; set; }

        public bool byCredit { get; set; }

        public bool byLoyaltyPoints { get; set; }

        public string productPrepaidYN { get; set; }

        public string byInvoice { get; set; }

        /// <summary>
        /// Defaults: productPrepaidYN is "N", byInvoice is the text "false" and byLoyaltyPoints is
        /// false. Example: new PostBoostUp("T1", "A", 2, "123", true) holds byCredit true along
        /// with those three defaults.
        /// </summary>
        public PostBoostUp(string tariffCode, string tariffSuffix, int tariffVersion, string accessNo, bool byCredit, string productPrepaidYN = "N", string byInvoice = "false", bool byLoyaltyPoints = false)
        {
            this.tariffCode = tariffCode;
            this.tariffSuffix = tariffSuffix;
            this.tariffVersion = tariffVersion;
            this.accessNo = accessNo;
            this.byCredit = byCredit;
            this.byLoyaltyPoints = byLoyaltyPoints;
            this.byInvoice = byInvoice;
            this.productPrepaidYN = productPrepaidYN;
        }

    }
}
