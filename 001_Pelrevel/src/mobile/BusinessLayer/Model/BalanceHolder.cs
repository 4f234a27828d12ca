using System.Collections.Generic;
using SQLiteNetExtensions.Attributes;

namespace pelrevel.mobile.BusinessLayer.Model
{
    /// <summary>
    /// Preserve keeps every member from being stripped by the linker, since they are only reached
    /// through reflection.
    /// </summary>
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    /// <summary>
    /// Need better naming here as it closely related to the service... this object represent everything in a balance group 
    /// i.e. a group of balance items. A balance knowns the name of a group and displays all of it's balance items.
    /// </summary>
    public class BalanceHolder
    {
        //refreshed only when this data is refreshed.
        [TextBlob("BalancesBlobbed")]
        public List<BalanceItem> balances { get; set; }
        /// <summary>
        /// Backing text column that the TextBlob attribute uses to store the balances list.
        /// </summary>
        public string BalancesBlobbed { get; set; }
        public string bGroupName { get; set; }
        public bool toShow { get; set; }
    }
}
