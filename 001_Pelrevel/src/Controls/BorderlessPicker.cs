using Xamarin.Forms;

namespace Pelrevel.Controls
{
    /// <summary>
    /// Empty subclass of Picker, so a renderer can drop the border of these pickers only.
    /// </summary>
    public class BorderlessPicker : Picker
    {
    }
}
