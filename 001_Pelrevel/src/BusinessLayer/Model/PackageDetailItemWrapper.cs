/*
 * A storable entity that holds the account's top-level items, blobbed as text into
 * TopLevelItemsBlobbed. It also stores a separate total count and an upfront-payment flag, and
 * that count is not derived from the list.
 */
using System.Collections.Generic;
using pelrevel.mobile.BusinessLayer.Contracts;
using SQLiteNetExtensions.Attributes;
using Xamarin.Forms.Internals;

namespace Pelrevel.BusinessLayer.Model
{
    [Preserve(AllMembers = true)]
    public class PackageDetailItemWrapper : BusinessEntityBase
    {
        [TextBlob("TopLevelItemsBlobbed")]
        public List<PackageDetailItem> TopLevelItems { get; set; }
        public int TotalTopLevelProductsOnAccount { get; set; }
        public bool UpfrontPaymentRequired { get; set; }
        public string TopLevelItemsBlobbed { get; set; }
    }
}
