/*
 * A ViewCell subclass that adds no members beyond an empty constructor.
 */
using Xamarin.Forms;

namespace Pelrevel.Controls
{
    public class HeaderViewCell : ViewCell
    {
        public HeaderViewCell()
        {
        }
    }
}
