/*
 * Renders an IconView as a native ImageView showing a drawable resource named by Source, tinted
 * with Foreground. UpdateBitmap runs on attach and whenever Source or Foreground changes, and asks
 * Forms to re-measure after swapping the image. A dispose flag stops it from touching the control
 * afterwards.
 */
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using Android.Widget;
using Pelrevel.Controls;
using Pelrevel.Droid.Renderers;
using Java.Lang;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using LightingColorFilter = Android.Graphics.LightingColorFilter;

[assembly: ExportRenderer(typeof(IconView), typeof(IconViewRenderer))]
namespace Pelrevel.Droid.Renderers
{
    public class IconViewRenderer : ViewRenderer<IconView, ImageView>
    {
        private bool _isDisposed;

        public IconViewRenderer(Context context) : base(context)
        {
            AutoPackage = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (_isDisposed)
            {
                return;
            }

            // The flag is set before base.Dispose, so a repeated Dispose returns at once and later
            // property changes skip UpdateBitmap.
            _isDisposed = true;

            base.Dispose(disposing);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<IconView> e)
        {
            base.OnElementChanged(e);

            if (e.OldElement == null)
            {
                // The ImageView is created only when there was no previous element, so
                // re-targeting the renderer keeps the same control.
                SetNativeControl(new ImageView(Context));
            }

            if (e.NewElement != null)
            {
                UpdateBitmap(e.OldElement);
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == IconView.SourceProperty.PropertyName)
            {
                UpdateBitmap();
            }
            else if (e.PropertyName == IconView.ForegroundProperty.PropertyName)
            {
                UpdateBitmap();
            }
        }

        private void UpdateBitmap(IconView previous = null)
        {
            // A blank Source returns early and leaves whatever image was shown before.
            if (_isDisposed || string.IsNullOrWhiteSpace(Element.Source))
            {
                return;
            }

            // Mutate gives this drawable its own state, so the tint and alpha below do not change
            // other users of the same resource.
            var drawable = ResourceManager.GetDrawable(Context, Element.Source).Mutate();

            // With the colour as both multiplier and added term, each channel becomes src*c/255 +
            // c, clamped to 255. For foreground (255,0,0), red becomes 255 and green and blue
            // become 0 whatever the source, so a pure colour fills the icon's shape.
            drawable.SetColorFilter(new LightingColorFilter(Element.Foreground.ToAndroid(), Element.Foreground.ToAndroid()));
            // The whole drawable takes the foreground's alpha, so a half-transparent Foreground
            // fades the entire icon.
            drawable.Alpha = Element.Foreground.ToAndroid().A;

            Control.SetImageDrawable(drawable);
            ((IVisualElementController)Element).NativeSizeChanged();
        }
    }
}
