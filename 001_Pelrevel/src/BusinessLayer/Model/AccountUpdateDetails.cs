/*
 * Carries the values for one account update: a bill media code, a billing email, two phone numbers
 * and a marketing consent flag. All five are set together through the constructor and can be read
 * or replaced afterwards.
 */
using Xamarin.Forms.Internals;
namespace Pelrevel.BusinessLayer.Model
{
    /// <summary>
    /// Preserve(AllMembers = true) stops the Xamarin linker from removing the properties and
    /// constructor, even when no code references them directly.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class AccountUpdateDetails
    {
        public string billMediaCd
        {
            get;
            set;
        }

        public string billingEmailAddress
        {
            get;
            set;
        }

        public string phoneNumber1
        {
            get;
            set;
        }

        public string phoneNumber2
        {
            get;
            set;
        }

        public bool marketingConsent
        {
            get;
            set;
        }

        public AccountUpdateDetails(string billMediaCd, string billingEmailAddress, string phoneNumber1, string phoneNumber2, bool marketingConsent)
        {
            this.billMediaCd = billMediaCd;
            this.billingEmailAddress = billingEmailAddress;
            this.phoneNumber1 = phoneNumber1;
            this.phoneNumber2 = phoneNumber2;
            this.marketingConsent = marketingConsent;
        }
    }
}
