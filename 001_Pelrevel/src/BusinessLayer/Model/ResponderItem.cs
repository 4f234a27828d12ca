/*
 * Names who wrote a reply and flags whether that responder is a customer.
 */
using Xamarin.Forms;
using SQLite;
using SQLiteNetExtensions.Attributes;
using Newtonsoft.Json;


namespace Pelrevel.BusinessLayer.Model
{
    [SQLite.Preserve(AllMembers = true)]
    public class ResponderItem
    {
        public string name { get; set; }
        /// <summary>
        /// The false default never survives construction, because the only constructor sets it.
        /// </summary>
        public bool customer { get; set; } = false;
        public ResponderItem(string name, bool customer)
        {
            this.name = name;
            this.customer = customer;
        }
    }
}
