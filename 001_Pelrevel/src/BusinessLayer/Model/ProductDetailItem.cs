using System.Collections.Generic;

namespace Pelrevel.BusinessLayer.Model
{
    //product which may or may not be linked to another product
    public class ProductDetailItem
    {
        /// <summary>
        /// Gets or sets the EquipUid of the ProductDetailItem object
        /// </summary>
        public long equipUid { get; set; }

        public long toEquipUid { get; set; }

        public int pkgRuleUid { get; set; }

        public string compGroupCode { get; set; }

        public string compGroupName { get; set; }

        public string productCode { get; set; }

        public string productDescription { get; set; }

        public string purposeCd { get; set; }

        public string accessNo { get; set; }

        /// <summary>
        /// Linked products nest through component groups, which in turn hold products, so the data
        /// can be arbitrarily deep.
        /// </summary>
        public List<ComponentGroup> compGroupsForLinkedProducts { get; set; }

        public List<Charge> charges { get; set; }
        public bool primaryService { get; set; }
        public bool addRemoveAllowed { get; set; }
    }
}
