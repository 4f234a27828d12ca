/*
 * Has the same shape as ChangePackageOptionsDetails but adds an orderId and drops the upfront
 * payment item. The constructor takes the order id first, then the package uid and the include and
 * exclude lists, which are kept by reference.
 */
using System.Collections.Generic;
using Xamarin.Forms.Internals;

namespace Pelrevel.BusinessLayer.Model
{
    public class HostedChangePackageOptionsDetails
    {
        public string orderId { get; set; }
        public long packageUid { get; set; }
        public List<ProductDetailItem> includedProducts { get; set; }
        public List<ProductDetailItem> excludedProducts { get; set; }

        public HostedChangePackageOptionsDetails(string orderId, long packageUid, List<ProductDetailItem> includedProducts,
            List<ProductDetailItem> excludedProducts)
        {
            this.orderId = orderId;
            this.packageUid = packageUid;
            this.includedProducts = includedProducts;
            this.excludedProducts = excludedProducts;
        }
    }
}
