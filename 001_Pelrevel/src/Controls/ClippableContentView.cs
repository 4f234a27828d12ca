using Xamarin.Forms;

namespace Pelrevel.Controls
{
    /// <summary>
    /// Empty subclass of ContentView that the Android head's ClippableContentViewRenderer is registered for.
    /// </summary>
    public class ClippableContentView : ContentView
    {
    }
}
