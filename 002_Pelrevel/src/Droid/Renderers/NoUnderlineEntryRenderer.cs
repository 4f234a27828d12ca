/*
 * Strips an Entry's native look once the EditText exists. Its background becomes a transparent
 * GradientDrawable, which removes the default underline drawn by the old background, and all
 * padding is set to zero.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Pelrevel.Controls.NoUnderlineEntry), typeof(Pelrevel.Droid.Renderers.NoUnderlineEntryRenderer))]
namespace Pelrevel.Droid.Renderers
{
    [Obsolete]
    public class NoUnderlineEntryRenderer : EntryRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                GradientDrawable gd = new GradientDrawable();
                gd.SetColor((int)Android.Graphics.Color.Transparent);
                Control.SetBackgroundDrawable(gd);
                Control.SetPadding(0, 0, 0, 0);
            }
        }
    }
}
