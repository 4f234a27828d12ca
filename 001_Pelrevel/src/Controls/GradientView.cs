/*
 * A Grid that can paint a two-color linear gradient behind its children using SkiaSharp. The
 * constructor checks the global GradientFillYN setting once. When it equals "Y", the constructor
 * wraps an SKCanvasView in an AbsoluteLayout and hooks its PaintSurface event. After that, every
 * size allocation invalidates the canvas, so the paint handler redraws at the new pixel size. The
 * handler reads StartColor, EndColor, IsHorizontal and CornerRadius each time it draws.
 */
using System;
using Xamarin.Forms;
using SkiaSharp;
using SkiaSharp.Views.Forms;

namespace Pelrevel.Controls
{
    public class GradientView : Grid
    {
        public static readonly BindableProperty StartColorProperty = BindableProperty.Create("StartColor", typeof(Color), typeof(GradientView), Color.Gray);
        public static readonly BindableProperty EndColorProperty = BindableProperty.Create("EndColor", typeof(Color), typeof(GradientView), Color.Black);
        /// <summary>
        /// A static field initializer computes this default once, when the type is initialized, so
        /// a later change to GradientFillYN does not change it.
        /// </summary>
        public static readonly BindableProperty IsGradientEnabledProperty = BindableProperty.Create("IsGradientEnabled", typeof(bool), typeof(GradientView), CoreSettings.Current.GradientFillYN.Equals("Y") ? true : false);
        public static readonly BindableProperty IsHorizontalProperty = BindableProperty.Create("IsHorizontal", typeof(bool), typeof(GradientView), false);
        AbsoluteLayout _absoluteLayout;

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
        public bool IsGradientEnabled
        {
            get { return (bool)GetValue(IsGradientEnabledProperty); }
            set { SetValue(IsGradientEnabledProperty, value); }
        }
        public bool IsHorizontal
        {
            get { return (bool)GetValue(IsHorizontalProperty); }
            set { SetValue(IsHorizontalProperty, value); }
        }
        public bool HasShadow { get; set; } = true;

        public double CornerRadius { get; set; }

        public SKCanvasView _canvasView { get; set; }

        public GradientView()
        {
            _canvasView = new SKCanvasView();
            // When the setting is not "Y", the canvas is created but never added or subscribed,
            // and the control acts as a plain Grid.
            if (CoreSettings.Current.GradientFillYN.Equals("Y"))
            {
                _canvasView.PaintSurface += OnCanvasViewPaintSurface;
                AbsoluteLayout.SetLayoutFlags(_canvasView, AbsoluteLayoutFlags.All);
                // With AbsoluteLayoutFlags.All these bounds are proportional. A width and height
                // of 1 fill the layout, so the x and y of 1 land at the origin.
                AbsoluteLayout.SetLayoutBounds(_canvasView, new Rectangle(1, 1, 1, 1));
                _absoluteLayout = new AbsoluteLayout();
                _absoluteLayout.Children.Add(_canvasView);
                Children.Add(_absoluteLayout);
            }

        }

        void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            SKImageInfo info = args.Info;
            SKSurface surface = args.Surface;
            SKCanvas canvas = surface.Canvas;

            // Clearing first gives the corners outside a rounded rectangle transparent pixels
            // rather than leftovers from the previous frame.
            canvas.Clear();

            SKColor[] colors = new SKColor[] { StartColor.ToSKColor(), EndColor.ToSKColor() };

            var ccColor = StartColor.ToSKColor().ToFormsColor();

            SKPoint start = new SKPoint(0, 0);
            // The end point uses surface pixels. On a 300x100 surface, a horizontal gradient runs
            // from (0,0) to (300,0) and a vertical one from (0,0) to (0,100).
            SKPoint end = IsHorizontal ? new SKPoint(info.Width, 0) : new SKPoint(0, info.Height);

            // Passing null positions spreads the two colors evenly along the line, and Clamp holds
            // the end colors beyond it.
            SKShader shader = SKShader.CreateLinearGradient(
                                start,
                                end,
                                colors,
                                null,
                                SKShaderTileMode.Clamp);
            SKPaint paint = new SKPaint { Style = SKPaintStyle.Fill, Shader = shader };

            SKRect rect = new SKRect(0, 0, info.Width, info.Height);
            
            if (CornerRadius > 0)
            {
                double radius = CornerRadius;
                // On Android a CornerRadius of 5 becomes a 20-pixel radius. Other platforms use 5
                // directly.
                if (Device.RuntimePlatform == "Android")
                {
                    radius = CornerRadius * 4;
                }
                canvas.DrawRoundRect(rect, (float)radius, (float)radius, paint);
            }
            else
            {
                canvas.DrawRect(rect, paint);
            }
        }

        /// <summary>
        /// This is the only place in the code shown that requests a repaint, so new sizes take
        /// effect here.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            if (CoreSettings.Current.GradientFillYN.Equals("Y"))
            {
                _canvasView.InvalidateSurface();
            }
        }
    }
}
