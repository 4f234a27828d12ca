/*
 * Holds a walkthrough step's name, its description and a TabbedPageCorners value from
 * WalkthroughHandler. The constructor sets all three, and the setters stay public.
 */
using static Pelrevel.Controls.WalkthroughHandler;

namespace Pelrevel.Models
{
    public class OverlayWalkthroughItem
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public TabbedPageCorners Corner { get; set; }

        public OverlayWalkthroughItem(string name, string description, TabbedPageCorners corner)
        {
            Name = name;
            Description = description;
            Corner = corner;
        }
    }
}
