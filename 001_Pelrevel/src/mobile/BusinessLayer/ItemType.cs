/*
 * Four item kinds: bill, payment, usage and user; Preserve keeps them through linking.
 */
using Xamarin.Forms.Internals;

namespace pelrevel.mobile.BusinessLayer
{
    [Preserve(AllMembers = true)]
    public enum ItemType
    {
        BillItem,
        PaymentItem,
        UsageItem,
        UserItem
    }
}
