using System;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace Pelrevel.Controls
{
    /// <summary>
    /// Ring chart drawn with SkiaSharp: a DefaultColor ring, a ValueColor arc clockwise from the
    /// top for Percentage (0 to 100, clamped), and CentreFillColor inside the ring.
    /// </summary>
    public class AnimatedDonutChart : SKCanvasView
    {
        public static readonly BindableProperty PercentageProperty = BindableProperty.Create(nameof(Percentage), typeof(double), typeof(AnimatedDonutChart), 0d, propertyChanged: Redraw);
        public static readonly BindableProperty DefaultColorProperty = BindableProperty.Create(nameof(DefaultColor), typeof(Color), typeof(AnimatedDonutChart), Color.LightGray, propertyChanged: Redraw);
        public static readonly BindableProperty ValueColorProperty = BindableProperty.Create(nameof(ValueColor), typeof(Color), typeof(AnimatedDonutChart), Color.Gray, propertyChanged: Redraw);
        public static readonly BindableProperty CentreFillColorProperty = BindableProperty.Create(nameof(CentreFillColor), typeof(Color), typeof(AnimatedDonutChart), Color.Transparent, propertyChanged: Redraw);

        /// <summary>
        /// Share of Percentage drawn, 0 to 1; StartAnimation runs it up from 0.
        /// </summary>
        double _progress = 1;

        public double Percentage
        {
            get { return (double)GetValue(PercentageProperty); }
            set { SetValue(PercentageProperty, value); }
        }
        public Color DefaultColor
        {
            get { return (Color)GetValue(DefaultColorProperty); }
            set { SetValue(DefaultColorProperty, value); }
        }
        public Color ValueColor
        {
            get { return (Color)GetValue(ValueColorProperty); }
            set { SetValue(ValueColorProperty, value); }
        }
        public Color CentreFillColor
        {
            get { return (Color)GetValue(CentreFillColorProperty); }
            set { SetValue(CentreFillColorProperty, value); }
        }

        public AnimatedDonutChart()
        {
            PaintSurface += OnPaintSurface;
        }

        /// <summary>
        /// Grows the value arc from empty to Percentage over one second.
        /// </summary>
        public void StartAnimation()
        {
            this.AbortAnimation(nameof(StartAnimation));
            this.Animate(nameof(StartAnimation), p => { _progress = p; InvalidateSurface(); }, 0, 1, length: 1000, easing: Easing.CubicOut);
        }

        static void Redraw(BindableObject bindable, object oldValue, object newValue)
        {
            ((AnimatedDonutChart)bindable).InvalidateSurface();
        }

        void OnPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            SKImageInfo info = args.Info;
            SKCanvas canvas = args.Surface.Canvas;
            canvas.Clear();

            float size = Math.Min(info.Width, info.Height);
            float stroke = size / 8;
            float radius = (size - stroke) / 2;
            SKPoint centre = new SKPoint(info.Width / 2f, info.Height / 2f);
            float sweep = (float)(Math.Max(0, Math.Min(100, Percentage)) * 3.6 * _progress);

            using (SKPaint paint = new SKPaint { IsAntialias = true, Style = SKPaintStyle.Fill, Color = CentreFillColor.ToSKColor() })
            using (SKPath arc = new SKPath())
            {
                canvas.DrawCircle(centre, radius, paint);
                paint.Style = SKPaintStyle.Stroke;
                paint.StrokeWidth = stroke;
                paint.Color = DefaultColor.ToSKColor();
                canvas.DrawCircle(centre, radius, paint);
                paint.Color = ValueColor.ToSKColor();
                arc.AddArc(new SKRect(centre.X - radius, centre.Y - radius, centre.X + radius, centre.Y + radius), -90, sweep);
                canvas.DrawPath(arc, paint);
            }
        }
    }
}
