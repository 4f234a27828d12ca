/*
 * Draws a rounded stroke outline over a Frame. The border colour and corner radius are copied from
 * the element when it attaches. Every Draw call paints the normal frame first, then a 5-pixel
 * stroke around the full canvas bounds using those copies.
 */
using Android.Content;
using Android.Graphics;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Android.Graphics.Color;

namespace Pelrevel.Droid.Renderers
{
    public class Framerenderer : FrameRenderer
    {
        /// <summary>
        /// This field and CornerRadius are snapshots taken in OnElementChanged, and Draw reads only
        /// these copies.
        /// </summary>
        private Xamarin.Forms.Color OutlineColor;
        private float CornerRadius;

        public Framerenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Frame> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                OutlineColor = Element.BorderColor;
                CornerRadius = Element.CornerRadius;
            }
        }

        public override void Draw(Canvas canvas)
        {
            base.Draw(canvas);
            // The outline is drawn after base.Draw so it sits on top of the frame's background and
            // content.
            DrawOutline(canvas, canvas.Width, canvas.Height, this.CornerRadius);
        }

        void DrawOutline(Canvas canvas, int width, int height, float cornerRadius)
        {
            using (var paint = new Paint { AntiAlias = false })
            using (var path = new Android.Graphics.Path())
            using (Android.Graphics.Path.Direction direction = Android.Graphics.Path.Direction.Cw)
            using (Android.Graphics.Paint.Style style = Android.Graphics.Paint.Style.Stroke)
            using (var rect = new RectF(0, 0, width, height))
            {
                // CornerRadius is in Forms units, and ToPixels scales it by the screen density, so
                // 10 at density 2 gives a 20 px radius on both axes.
                var rx = Context.ToPixels(cornerRadius);
                var ry = Context.ToPixels(cornerRadius);

                path.AddRoundRect(rect, rx, ry, direction);

                paint.StrokeWidth = 5f;
                paint.SetStyle(style);
                paint.Color = OutlineColor.ToAndroid();

                canvas.DrawPath(path, paint);
            }
        }
    }
}
