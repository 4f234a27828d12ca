/*
 * A storable entity that holds a list of filter strings. Its TextBlob attribute makes SQLite-Net
 * Extensions persist the list as text in FiltersBlobbed.
 */
using System.Collections.Generic;
using pelrevel.mobile.BusinessLayer.Contracts;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace Pelrevel.BusinessLayer.Model
{
    [Preserve(AllMembers = true)]
    internal class FilterWrapper : BusinessEntityBase
    {
        [TextBlob("FiltersBlobbed")]
        public List<string> AvailableFilters { get; set; }
        public string FiltersBlobbed { get; set; }
    }
}
