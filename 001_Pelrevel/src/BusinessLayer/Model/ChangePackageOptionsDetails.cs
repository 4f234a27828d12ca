/*
 * Groups the choices for changing a package: the package uid, the product lists to include and
 * exclude, and an upfront payment item, all set by one constructor. The lists are kept by
 * reference, so a caller that later changes its list also changes this object.
 */
using System.Collections.Generic;
using Xamarin.Forms.Internals;

namespace Pelrevel.BusinessLayer.Model
{
    [Preserve(AllMembers = true)]
    public class ChangePackageOptionsDetails
    {
        public long packageUid { get; set; }
        public List<ProductDetailItem> includedProducts { get; set; }
        public List<ProductDetailItem> excludedProducts { get; set; }

        public UpfrontPaymentsDetailItem upfrontPaymentsDetailItem { get; set; }

        public ChangePackageOptionsDetails(long packageUid, List<ProductDetailItem> includedProducts,
            List<ProductDetailItem> excludedProducts, UpfrontPaymentsDetailItem upfrontPaymentsDetailItem)
        {
            this.packageUid = packageUid;
            this.includedProducts = includedProducts;
            this.excludedProducts = excludedProducts;
            this.upfrontPaymentsDetailItem = upfrontPaymentsDetailItem;
        }
    }
}
