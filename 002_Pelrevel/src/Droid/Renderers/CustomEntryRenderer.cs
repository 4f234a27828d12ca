/*
 * Restyles CustomEntry controls on Android each time any property of the element changes. On
 * KitKat and earlier, it swaps in a drawable resource for curved corners and tints the current
 * background. On later versions, it builds a rectangle GradientDrawable with the tint color, the
 * border and an optional corner radius. It then sets fixed padding of 12 dp horizontally and 9 dp
 * vertically. Below API 29 it also uses JNI to set the hidden TextView field mCursorDrawableRes to
 * 0.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Pelrevel.Controls;
using Pelrevel.Droid.Renderers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CustomEntry), typeof(CustomEntryRenderer))]
namespace Pelrevel.Droid.Renderers
{
    public class CustomEntryRenderer : EntryRenderer
    {
        public CustomEntryRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if(e != null)
            {
                if(Element is CustomEntry)
                {
                    CustomEntry Ele = (CustomEntry)Element;

                    if((int)Build.VERSION.SdkInt <= (int)BuildVersionCodes.Kitkat)
                    {
                        if (Ele.IsCurvedCornersEnabled)
                        {
                            // The curved_entry resource is used only when curved corners are on;
                            // otherwise the tint below applies to the existing background.
                            Control.Background = Resources.GetDrawable(Resource.Drawable.curved_entry);

                        }
                        // Lighten keeps the lighter value of the background and the tint, so this
                        // tint can only brighten the background, never darken it.
                        Control.Background.SetColorFilter(new PorterDuffColorFilter(Ele.BackgroundTintColor.ToAndroid(), PorterDuff.Mode.Lighten));

                    }
                    else
                    {
                        GradientDrawable gd = new GradientDrawable();
                        gd.SetShape(ShapeType.Rectangle);
                        gd.SetColor(Ele.BackgroundTintColor.ToAndroid());
                        // BorderWidth is passed as pixels, with no dp conversion.
                        gd.SetStroke(Ele.BorderWidth, Ele.BorderColor.ToAndroid());
                        if (Ele.IsCurvedCornersEnabled)
                        {
                            gd.SetCornerRadius(DpToPixels(this.Context, Convert.ToSingle(Ele.CornerRadius)));
                        }
                        else
                        {
                            gd.SetCornerRadius(DpToPixels(this.Context, Convert.ToSingle(0)));
                        }

                        Control.SetBackground(gd);
                    }
                  

                    // Padding is given in dp; at a density of 3.0, for example, 12 dp becomes 36
                    // px and 9 dp becomes 27 px, truncated to int.
                    Control.SetPadding((int)DpToPixels(this.Context, Convert.ToSingle(12)), (int)DpToPixels(this.Context, Convert.ToSingle(9)), (int)DpToPixels(this.Context, Convert.ToSingle(12)), (int)DpToPixels(this.Context, Convert.ToSingle(9)));
                }
                // This block runs for any element, not only CustomEntry. From API 29 the hidden
                // field is a restricted non-SDK member, so the JNI write is skipped there.
                if((int)Build.VERSION.SdkInt < 29)
                {
                    IntPtr textViewClass = JNIEnv.FindClass(typeof(TextView));
                    IntPtr mCursorDrawableResProperty = JNIEnv.GetFieldID(textViewClass, "mCursorDrawableRes", "I");
                    JNIEnv.SetField(Control.Handle, mCursorDrawableResProperty, 0);
                }
            }
            
           
        }

        /// <summary>
        /// Same dp-to-pixel conversion as CustomButtonRenderer.DpToPixels: the value is multiplied
        /// by the screen density.
        /// </summary>
        public static float DpToPixels(Context context, float valueInDp)
        {
            DisplayMetrics metrics = context.Resources.DisplayMetrics;
            return TypedValue.ApplyDimension(ComplexUnitType.Dip, valueInDp, metrics);
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
        }
    }
}
