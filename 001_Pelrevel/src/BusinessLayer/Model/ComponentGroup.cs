using System.Collections.Generic;
using pelrevel.mobile.BusinessLayer.Contracts;
using Newtonsoft.Json;

namespace Pelrevel.BusinessLayer.Model
{
    public class ComponentGroup : BusinessEntityBase
    {
        /// <summary>
        /// Gets or sets the CompGroupCode attribute of the ComponentGroup object
        /// </summary>
        public string CompGroupCode { get; set; }

        /// <summary>
        /// Gets or sets the CompGroupName attribute of the ComponentGroup object
        /// </summary>
        public string CompGroupName { get; set; }

        /// <summary>
        /// Minimum and maximum counts bound how many of Products may be chosen in this group.
        /// </summary>
        public int MinProductsWhenSold { get; set; }

        public int MaxProductsWhenSold { get; set; }

        public List<ProductDetailItem> Products { get; set; }

        /// <summary>
        /// Client-side counters for selection checks; they are never sent or read as JSON.
        /// </summary>
        [JsonIgnore]
        public int DefaultProductsSelectedCount { get; set; }

        [JsonIgnore]
        public int NoOfProductsSelectedForValidation { get; set; }        
    }
}
