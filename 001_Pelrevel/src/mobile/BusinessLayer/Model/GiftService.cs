/*
 * Gift target built by Json.NET: a service's type, access number and prepaid flag with its
 * boost-up products, plus a deduplicated, sorted copy of those products.
 */
using System.Collections.Generic;
using System.Linq;
using Pelrevel.BusinessLayer.Model;
using pelrevel.mobile.BusinessLayer.Contracts;

using Newtonsoft.Json;

namespace pelrevel.mobile.BusinessLayer.Model
{
    public class GiftService : BusinessEntityBase
    {
        [JsonConstructor]
        public GiftService(string serviceType,
            string accessNo,
            bool prepaid,
            List<BoostUp> boostUpList)
        {
            this.ServiceType = serviceType;
            this.AccessNo = accessNo;
            this.BoostUpList = boostUpList;
            this.Prepaid = prepaid;

            // Duplicates, by ProductName, TariffCode and TariffSx, are dropped; a null list yields
            // an empty AllBoostUps, ordered ascending by SortOrder.
            HashSet<BoostUp> boostUpsOfSevice = new HashSet<BoostUp>();
            if (this.BoostUpList != null)
            {
                boostUpsOfSevice.UnionWith(this.BoostUpList);
            }

            
            this.AllBoostUps = boostUpsOfSevice.ToList().OrderBy(b => b.SortOrder).ToList();
        }

        public List<BoostUp> AllBoostUps { get; set; }
        public List<BoostUp> BoostUpList { get; set; }
        public string ServiceType { get; set; }
        public string AccessNo { get; set; }
        public bool Prepaid { get; set; }
        
    }
}
