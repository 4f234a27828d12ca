/*
 * Base for stored entities: each one gets an integer Id as its SQLite primary key and derives from
 * ObservableObject.
 */
using Pelrevel.Helpers;
using SQLite;
using Xamarin.Forms.Internals;

namespace pelrevel.mobile.BusinessLayer.Contracts
{
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    public abstract class BusinessEntityBase : ObservableObject
    {
        [PrimaryKey] public int Id { get; set; }
    }
}
