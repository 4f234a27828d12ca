/*
 * Describes one top-level product with a Package flag, its list of charges and its component
 * groups. Each component group holds its own list of products.
 */
using System.Collections.Generic;
using pelrevel.mobile.BusinessLayer.Contracts;

namespace Pelrevel.BusinessLayer.Model
{
    //This class applies to current packages owner by the user
    public class PackageDetailItem : BusinessEntityBase
    {
        public long TopLevelProductUid { get; set; }
        public string TopLevelProductCode { get; set; }
        public string TopLevelProductDescription { get; set; }

        public bool Package { get; set; }

        public List<Charge> Charges { get; set; }
        public List<ComponentGroup> CompGroupsForProducts { get; set; }

    }
}
