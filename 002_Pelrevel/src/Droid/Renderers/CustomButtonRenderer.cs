/*
 * Renders CustomButton on Android with a rectangle background built from the element's colors,
 * border and corner radius. The background is set when the element attaches and rebuilt on every
 * size change and layout pass, so it follows the current bounds and property values. When
 * IsCurvedCornersEnabled is false, the default background is left in place. The corner radius is
 * given in dp and converted to pixels for the screen density.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Widget;
using Pelrevel.Controls;
using Pelrevel.Droid.Renderers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Android.Graphics.Color;

[assembly: ExportRenderer(typeof(CustomButton), typeof(CustomButtonRenderer))]
namespace Pelrevel.Droid.Renderers
{
    public class CustomButtonRenderer : ButtonRenderer
    {
        public CustomButtonRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Button> e)
        {
            base.OnElementChanged(e);

            // Guards the cast below, so other Button types keep the base styling.
            if(Element is CustomButton)
            {
                Android.Widget.Button button = Control;
                CustomButton Ele = (CustomButton)Element;

                if (Ele.IsCurvedCornersEnabled)
                    SetBackgroundAndCornerRadius();

                // Keeps the text case as written and removes the default padding.
                button.SetAllCaps(false);
                button.SetPadding(0, 0, 0, 0);
            }            
            
        }
        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);
            // Rebuilding here and in OnLayout keeps the drawable in step with property changes
            // made after the element attached.
            SetBackgroundAndCornerRadius();
        }
        public void SetBackgroundAndCornerRadius()
        {
            CustomButton Ele = (CustomButton)Element;
            if (Ele.IsCurvedCornersEnabled)
            {
                // StartColor is drawn at the left edge and EndColor at the right.
                int[] colors = { Ele.StartColor.ToAndroid(), Ele.EndColor.ToAndroid() };
                var gd = new GradientDrawable(GradientDrawable.Orientation.LeftRight, colors);
                gd.SetGradientType(GradientType.LinearGradient);
                gd.SetShape(ShapeType.Rectangle);
                gd.SetCornerRadius(DpToPixels(this.Context, Convert.ToSingle(Ele.CornerRadius)));
                // BorderWidth is cast straight to int pixels, with no dp conversion, so fractional
                // widths are truncated.
                gd.SetStroke((int)Ele.BorderWidth, Ele.BorderColor.ToAndroid());

                if (!Ele.IsGradientEnabled)
                    gd.SetColor(Ele.BackgroundTintColor.ToAndroid());
                Control.SetBackground(gd);
            }            

        }

        /// <summary>
        /// Multiplies dp by the screen density; for example, 8 dp at a density of 2.0 gives 16
        /// pixels.
        /// </summary>
        public static float DpToPixels(Context context, float valueInDp)
        {
            DisplayMetrics metrics = context.Resources.DisplayMetrics;
            return TypedValue.ApplyDimension(ComplexUnitType.Dip, valueInDp, metrics);
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);
            SetBackgroundAndCornerRadius();
        }
    }
}
