/*
 * Subclasses the Xamarin.Forms Entry text field, adding only an empty constructor.
 */
using Xamarin.Forms;

namespace Pelrevel.Controls
{
    public class CustomKeyboardEntry : Entry
    {
        public CustomKeyboardEntry()
        {
        }
    }
}
