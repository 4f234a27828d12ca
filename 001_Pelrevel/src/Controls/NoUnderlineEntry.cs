/*
 * Subclasses the Xamarin.Forms Entry without adding any behaviour of its own.
 */
using Xamarin.Forms;

namespace Pelrevel.Controls
{
    public class NoUnderlineEntry : Entry
    {
        public NoUnderlineEntry() { }
    }
}
