using SkiaSharp;
using SkiaSharp.Views.Forms;

namespace Pelrevel.Custom.Lobster.Controls
{
    /// <summary>
    /// Dotted grey line along the top edge, dividing the card's bottom section from the middle.
    /// </summary>
    public class LobsterDottedLineDivider : SKCanvasView
    {
        public LobsterDottedLineDivider()
        {
            PaintSurface += OnPaintSurface;
        }

        void OnPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            SKCanvas canvas = args.Surface.Canvas;
            canvas.Clear();
            using (SKPaint paint = new SKPaint
            {
                IsAntialias = true,
                Style = SKPaintStyle.Stroke,
                StrokeWidth = 3,
                StrokeCap = SKStrokeCap.Round,
                Color = SKColor.Parse("#E0DEDE"),
                PathEffect = SKPathEffect.CreateDash(new float[] { 0, 8 }, 0)
            })
            {
                canvas.DrawLine(2, 2, args.Info.Width - 2, 2, paint);
            }
        }
    }
}
