/*
 * Android renderer for CustomFrame. Each time a new element attaches, after the base renderer has
 * built the view, it swaps the frame's background for the ripple_btn drawable.
 */
using Android.Content;
using Pelrevel.Controls;
using Pelrevel.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CustomFrame), typeof(CustomFrameRenderer))]
namespace Pelrevel.Droid.Renderers
{
    public class CustomFrameRenderer : FrameRenderer
    {
        public CustomFrameRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Frame> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                // Any other Frame handed to this renderer keeps the base renderer's background.
                if (Element is CustomFrame)
                {
                    ViewGroup.SetBackgroundResource(Resource.Drawable.ripple_btn);
                }
            }
        }
    }
}
