/*
 * Ties a walkthrough step's name and description to the View it points at and a MarginTypes value
 * from WalkthroughHandler. The item keeps a reference to that view.
 */
using Xamarin.Forms;
using static Pelrevel.Controls.WalkthroughHandler;

namespace Pelrevel.Models
{
    public class WalkthroughItem
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public View View { get; set; }
        public MarginTypes MarginType { get; set; }

        public WalkthroughItem(string name, string description, View view, MarginTypes marginType)
        {
            Name = name;
            Description = description;
            View = view;
            MarginType = marginType;
        }
    }
}
