/*
 * Subclasses the Xamarin.Forms Frame, adding nothing beyond an empty constructor.
 */
namespace Pelrevel.Controls
{
    public class CustomFrame : Xamarin.Forms.Frame
    {
        public CustomFrame()
        {
        }
    }
}
