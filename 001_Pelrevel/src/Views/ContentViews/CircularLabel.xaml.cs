/*
 * Shows a text label beside a filled circle sized from the canvas height. Text arrives through the
 * CircularResource bindable property; both its change callback and the OnPropertyChanged override
 * copy it to the label. The fill colour is mirrored to the label background and also used when the
 * SkiaSharp canvas paints. The constructor points the label's binding context at this view and
 * subscribes the paint handler, which draws the circle whenever the canvas surface is invalidated.
 */
using System.Runtime.CompilerServices;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Views.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CirclularLabel : ContentView
    {
        private SKPaint paint;
        private SKCanvasView canvas;

        /// <summary>
        /// Each value is the divisor applied to the canvas height when painting, so a smaller
        /// number gives a bigger circle: Large (2) draws a radius of half the height, Small (4) a
        /// quarter.
        /// </summary>
        public enum CircleSize
        {
            Small = 4,
            Default = 3,
            Large = 2
        }

        public CirclularLabel()
        {
            InitializeComponent();
            // Lets bindings declared on the label in XAML resolve against this view's properties.
            controlLabel.BindingContext = this;

            canvas = new SKCanvasView();
            // The handler runs on each surface invalidation, so the circle is redrawn after every
            // InvalidateSurface call.
            canvas.PaintSurface += SkCanvasView_OnPaintSurface;
        }


        public static readonly BindableProperty CircularResourceProperty =
            BindableProperty.Create(propertyName: nameof(CircularResource),
                returnType: typeof(string),
                declaringType: typeof(CirclularLabel),
                defaultValue: string.Empty,
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                     ((CirclularLabel)bindable).controlLabel.Text = newValue?.ToString();
                });

        private SKColor _defaultColor;
        private SKColor _valueColor;

        public static readonly BindableProperty CircularFillColourProperty =
            BindableProperty.Create(nameof(CircularFillColour), typeof(Color), typeof(CirclularLabel), SelfServicePCL.ColourHelper.OverLightCriticalTextColour);

        public static BindableProperty CircleSizeProperty =
            BindableProperty.Create(nameof(CircleSizeProperty), typeof(CircleSize), typeof(CirclularLabel), CircleSize.Default, BindingMode.TwoWay);

        public Color CircularFillColour
        {
            get => (Color) GetValue(CircularFillColourProperty);
            set
            {
                SetValue(CircularFillColourProperty, value);
                // Assigning through this setter caches the Skia colour and requests a repaint, but
                // bindings write through SetValue and skip this setter.
                _valueColor = value.ToSKColor();
                canvas.InvalidateSurface();
            }
        }

        public Label ControlLabel => controlLabel;

        public string CircularResource
        {
            get => (string) GetValue(CircularResourceProperty);
            set => SetValue(CircularResourceProperty, value);
        }

        public CircleSize CircleSizeResource
        {
            get => (CircleSize) GetValue(CircleSizeProperty);
            set => SetValue(CircleSizeProperty, value);
        }

        private void SkCanvasView_OnPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            var info = args.Info;
            var surface = args.Surface;
            var canvas = surface.Canvas;
            canvas.Clear();

            var innerpaint = new SKPaint()
            {
                Style = SKPaintStyle.Fill, 
                Color = CircularFillColour.ToSKColor()
            };
            // The radius uses integer division of the pixel height: at a height of 100 with
            // Default (3), the radius is 33, and the circle is centred at half the width and half
            // the height.
            canvas.DrawCircle(args.Info.Width / 2, args.Info.Height / 2, (args.Info.Height / (int)CircleSizeResource), innerpaint);
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // controlLabel is assigned only by InitializeComponent, so property changes raised
            // before that call would find it null.
            if (ControlLabel != null)
            {
                if (propertyName == CircularResourceProperty.PropertyName)
                {
                    ControlLabel.Text = CircularResource;
                }
            }
            if (ControlLabel != null)
            {
                // Mirrors the fill colour onto the label background whether the change came from
                // the setter or from a binding.
                if (propertyName == CircularFillColourProperty.PropertyName)
                {
                    ControlLabel.BackgroundColor = CircularFillColour;
                }
            }
        }
    }
}
