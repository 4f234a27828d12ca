/*
 * A storable entity that adds a store version string and a release version string to
 * BusinessEntityBase.
 */
using pelrevel.mobile.BusinessLayer.Contracts;
using SQLite;
namespace Pelrevel.BusinessLayer.Model
{
    [Preserve(AllMembers = true)]
    public class AppVersionsWrapper : BusinessEntityBase
    {
        public string StoreVersion { get; set; }
        public string ReleaseVersion { get; set; }
    }
}
