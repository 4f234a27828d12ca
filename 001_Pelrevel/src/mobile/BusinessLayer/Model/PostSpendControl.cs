/*
 * Carries a spend limit for one balance definition and one 64-bit equipment id, filled by the
 * constructor. spendLimit is nullable, so null stays distinct from zero.
 */
using System;
using Xamarin.Forms.Internals;

namespace pelrevel.mobile.BusinessLayer.Model
{
    [Preserve(AllMembers = true)]
    public class PostSpendControl
    {
        public int balDefineUid { get; set; }
        public Int64 equipUid { get; set; }
        public Int64? spendLimit { get; set; }

        public PostSpendControl(int balDefineUid, Int64 equipUid, Int64? spendLimit)
        {
            this.balDefineUid = balDefineUid;
            this.equipUid = equipUid;
            this.spendLimit = spendLimit;
        }
    }
}
