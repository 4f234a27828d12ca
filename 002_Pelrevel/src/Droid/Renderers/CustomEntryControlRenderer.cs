using Android.Content;
using Xamarin.Forms.Platform.Android;

namespace Pelrevel.Droid.Renderers
{
    /// <summary>
    /// Base renderer of CustomEntryControl; LobsterCustomEntryControlRenderer, the one exported,
    /// colours the underline.
    /// </summary>
    public class CustomEntryControlRenderer : EntryRenderer
    {
        public CustomEntryControlRenderer(Context context) : base(context)
        {
        }
    }
}
