using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace Pelrevel.Controls
{
    public partial class ShadowGradientView : ContentView
    {
        public bool Horizontal { get; set; }

        private void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            SKImageInfo info = args.Info;
            SKCanvas canvas = args.Surface.Canvas;

            // Clearing first keeps a previous paint from showing through when the colours change.
            canvas.Clear();

            SKColor[] colors = new SKColor[] { StartColor.ToSKColor(), EndColor.ToSKColor() };
            SKPoint start = new SKPoint(0, 0);
            // Horizontal runs the gradient left to right across the width; otherwise it runs top
            // to bottom down the height.
            SKPoint end = Horizontal ? new SKPoint(info.Width, 0) : new SKPoint(0, info.Height);
            // Clamp holds the end colours beyond the two points, though here they span the whole
            // surface.
            SKShader gradient = SKShader.CreateLinearGradient(start, end, colors, null, SKShaderTileMode.Clamp);
            SKPaint paint = new SKPaint
            {
                Style = SKPaintStyle.Fill,
                Shader = gradient
            };

            canvas.DrawRect(new SKRect(0, 0, info.Width, info.Height), paint);
        }
    }
}
