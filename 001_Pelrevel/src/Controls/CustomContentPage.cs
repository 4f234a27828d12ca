using Xamarin.Forms;

namespace Pelrevel.Controls
{
    /// <summary>
    /// Empty subclass of ContentPage, so styles or renderers can target these pages only.
    /// </summary>
    public class CustomContentPage : ContentPage
    {
    }
}
