/*
 * Recolours the native entry's background to match its state whenever any element property
 * changes. It uses black when enabled, gray when disabled, and a fixed accent colour while
 * focused. On Lollipop and later it sets a background tint list. On older versions it applies a
 * colour filter to the background drawable instead.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Pelrevel.Controls;
using System.ComponentModel;
using Xamarin.Forms.Platform.Android;
using Android.Views;

[assembly: Xamarin.Forms.ExportRenderer(typeof(CustomEntryControl), typeof(Pelrevel.Droid.Renderers.LobsterCustomEntryControlRenderer))]
namespace Pelrevel.Droid.Renderers
{
    public class LobsterCustomEntryControlRenderer : CustomEntryControlRenderer
    {
        public LobsterCustomEntryControlRenderer(Context context)
           : base(context)
        { }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // The base handler runs first so its own property handling is kept, and there is
            // nothing to tint until the native control exists.
            if (this.Control == null || e.PropertyName == null)
                return;

            // The cast relies on the assembly attribute above, which registers this renderer only
            // for CustomEntryControl.
            var element =(CustomEntryControl) this.Element;
     
            if(Build.VERSION.SdkInt>= BuildVersionCodes.Lollipop)
            {
                if (element.IsEnabled)
                {
                    Control.BackgroundTintList = ColorStateList.ValueOf(Color.Black);
                }
                else
                {
                    Control.BackgroundTintList = ColorStateList.ValueOf(Color.Gray);
                }
                // The focus check comes after the enabled check so it overwrites that colour,
                // meaning a focused, enabled entry ends up with the accent rather than black.
                if (element.IsFocused)
                {
                    Control.BackgroundTintList = ColorStateList.ValueOf(Color.ParseColor("#E84D74"));
                }
            }
            else
            {
                // SrcAtop paints the colour only over the drawable's existing opaque pixels, so
                // the background's shape is kept.
                if (element.IsEnabled)
                {
                    Control.Background.SetColorFilter(Color.Black, PorterDuff.Mode.SrcAtop);
                }
                else
                {
                    Control.Background.SetColorFilter(Color.Gray, PorterDuff.Mode.SrcAtop);
                }
                if (element.IsFocused)
                {
                    Control.Background.SetColorFilter(Color.ParseColor("#E84D74"), PorterDuff.Mode.SrcAtop);
                }
            }             
        }
    }
}
