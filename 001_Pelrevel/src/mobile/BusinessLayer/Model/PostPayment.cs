/*
 * Wraps one decimal transaction amount that the constructor sets, with no range check.
 */
using Xamarin.Forms.Internals;

namespace pelrevel.mobile.BusinessLayer.Model
{
    [Preserve(AllMembers = true)]
    public class PostPayment
    {
        public decimal transAmount { get; set; }

        public PostPayment(decimal transAmount)
        {
            this.transAmount = transAmount;
        }

    }
}
