/*
 * Paints a two-color linear gradient over the whole view with SkiaSharp. The constructor makes an
 * SKCanvasView the only content and hooks its paint event. Setting StartColor or EndColor through
 * their bindable properties invalidates the canvas, and the paint handler then reads both colors
 * again.
 */
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace Pelrevel.Controls
{
    public partial class ShadowGradientView : ContentView
    {
        /// <summary>
        /// Plain property, not bindable: setting it does not invalidate the canvas, so a new value
        /// shows only at the next repaint.
        /// </summary>
        public bool Horizontal { get; set; }

        public static readonly BindableProperty StartColorProperty = BindableProperty.Create(nameof(StartColor), typeof(Color), typeof(ShadowGradientView), Color.Gray, propertyChanged: Redraw);
        public static readonly BindableProperty EndColorProperty = BindableProperty.Create(nameof(EndColor), typeof(Color), typeof(ShadowGradientView), Color.Black, propertyChanged: Redraw);

        private readonly SKCanvasView _canvasView;

        public Color StartColor
        {
            get { return (Color)GetValue(StartColorProperty); }
            set { SetValue(StartColorProperty, value); }
        }
        public Color EndColor
        {
            get { return (Color)GetValue(EndColorProperty); }
            set { SetValue(EndColorProperty, value); }
        }

        /// <summary>
        /// Unlike GradientView, the shadow is always painted, whatever the GradientFillYN setting:
        /// the canvas is the whole content.
        /// </summary>
        public ShadowGradientView()
        {
            _canvasView = new SKCanvasView();
            _canvasView.PaintSurface += OnCanvasViewPaintSurface;
            Content = _canvasView;
        }

        /// <summary>
        /// Shared callback for both color properties; it only requests a repaint.
        /// </summary>
        private static void Redraw(BindableObject bindable, object oldValue, object newValue)
        {
            ((ShadowGradientView)bindable)._canvasView.InvalidateSurface();
        }

        private void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            SKImageInfo info = args.Info;
            SKCanvas canvas = args.Surface.Canvas;

            canvas.Clear();

            SKColor[] colors = new SKColor[] { StartColor.ToSKColor(), EndColor.ToSKColor() };
            SKPoint start = new SKPoint(0, 0);
            // Gradient runs along the top edge when Horizontal is true, else down the left edge;
            // on a 300 by 200 pixel surface it ends at (300,0) or (0,200), with StartColor at the
            // origin.
            SKPoint end = Horizontal ? new SKPoint(info.Width, 0) : new SKPoint(0, info.Height);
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
