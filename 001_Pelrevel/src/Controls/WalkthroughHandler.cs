/*
 * Draws a walkthrough overlay on a SkiaSharp canvas: a blurred background wash with a hole over
 * one target, ringed by a highlight color, plus a request to the hosting WalkthroughOverlayPage to
 * draw the step's title and description. Callers aim it either at a live view through RedrawMask
 * or at a fixed tab-bar spot through DrawTabbedBarMask; both store position, size and shape in
 * properties and invalidate the canvas. The paint handler then turns those scaled-unit values into
 * pixels with per-axis factors and dispatches to the circle or rectangle drawer. Both colors must
 * be set before the first paint, as the drawers read their SKColor values directly.
 */
using Pelrevel.Models;
using Pelrevel.Views;
using pelrevel.mobile.BusinessLayer;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using Xamarin.Forms;

namespace Pelrevel.Controls
{
    public class WalkthroughHandler : ContentView
    {
        /// <summary>
        /// Surface info and surface from the most recent paint; the drawers below use the canvas
        /// only while a paint is running.
        /// </summary>
        SKImageInfo _info;
        SKSurface _surface;
        /// <summary>
        /// Pixels per device-independent unit on each axis, recomputed at every paint;
        /// RectWithMargins and the text placement use these, so they give correct pixels only
        /// during a paint.
        /// </summary>
        float _heightScaleFactor;
        float _widthScaleFactor;
        #region Public Fields

        /// <summary>
        /// Two-way bindable color whose change callback stores a converted SKColor, or null when
        /// the color is cleared.
        /// </summary>
        public static readonly BindableProperty WalkthroughBackgroundColorProperty = BindableProperty.Create(nameof(WalkthroughBackgroundColor), typeof(Color?), typeof(WalkthroughHandler), null, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((WalkthroughHandler)bindable)._walkthroughBackgroundColor = ((Color?)newValue)?.ToSKColor());
        SKColor? _walkthroughBackgroundColor;

        public static readonly BindableProperty WalkthroughHighlightColorProperty = BindableProperty.Create(nameof(WalkthroughHighlightColor), typeof(Color?), typeof(WalkthroughHandler), null, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((WalkthroughHandler)bindable)._walkthroughHighlightColor = ((Color?)newValue)?.ToSKColor());
        SKColor? _walkthroughHighlightColor;

        #endregion Public Fields

        #region Public Properties

        public SKCanvas Canvas { get; set; }
        public SKCanvasView CanvasView { get; set; }
        /// <summary>
        /// Margin rule for the rectangle hole: Cut values move the chosen edges 10 units inward,
        /// Expand values move them 10 units outward, and Default keeps the view bounds.
        /// </summary>
        public enum MarginTypes
        {
            Default,
            CutAll,
            CutTopAndBottom,
            CutSides,
            ExpandAll,
            ExpandTopAndBottom,
            ExpandSides,
        }

        #endregion Public Properties

        private enum MaskShapes
        {
            Circle,
            Rectangle
        }

        /// <summary>
        /// Fixed anchor spots for tab-bar steps, which have no live view to measure.
        /// </summary>
        public enum TabbedPageCorners
        {
            TopLeft,
            TopRight,
            Services
        }

        public double ViewX { get; set; }

        public double ViewY { get; private set; }
        public float ViewHeight { get; private set; }

        public float ViewWidth { get; private set; }

        public string Name { get; private set; }

        public string Description { get; private set; }
        public bool Carousel { get; private set; }
        MarginTypes MarginType { get; set; }

        /// <summary>
        /// Anchor of the hole in scaled units: the center for a circle, the top-left corner for a
        /// rectangle.
        /// </summary>
        public float TranslationPointX { get; set; }

        public float TranslationPointY { get; set; }

        /// <summary>
        /// Center of the rectangle hole, where the blurred wash circle is drawn.
        /// </summary>
        public float RectTranslationPointX { get; set; }

        public float RectTranslationPointY { get; set; }

        private MaskShapes MaskShape { get; set; }

        /// <summary>
        /// Diameter of the circle hole in scaled units.
        /// </summary>
        public double CircleSize { get; set; }
        private float HeightOffset { get; set; }

        public Color? WalkthroughBackgroundColor
        {
            get { return (Color?)GetValue(WalkthroughBackgroundColorProperty); }
            set
            {
                // The property's change callback keeps an SKColor copy, so painting needs no
                // conversion however the value is set.
                SetValue(WalkthroughBackgroundColorProperty, value);
                CanvasView.InvalidateSurface();
            }
        }

        public Color? WalkthroughHighlightColor
        {
            get { return (Color?)GetValue(WalkthroughHighlightColorProperty); }
            set
            {
                SetValue(WalkthroughHighlightColorProperty, value);
                CanvasView.InvalidateSurface();
            }
        }
        /// <summary>
        /// The canvas is the whole content, and painting is driven by the InvalidateSurface calls
        /// in the setters and mask methods.
        /// </summary>
        public WalkthroughHandler()
        {
            CanvasView = new SKCanvasView();
            CanvasView.PaintSurface += OnCanvasViewPaintSurface;
            Content = CanvasView;
        }
        /// <summary>
        /// Places a circular hole at a screen-relative spot for a tab-bar step, taken as fractions
        /// of screen width and height; e.g. TopRight on a 400-unit-wide screen gives X = 390, and
        /// Services sits at the full scaled height with an X that depends on whether the tabbed
        /// page reports 3 tabs.
        /// </summary>
        public void DrawTabbedBarMask(OverlayWalkthroughItem overlayWalkthroughItem)
        {
            switch (overlayWalkthroughItem.Corner)
            {
                case TabbedPageCorners.TopLeft:
                    // On iOS the TopLeft X uses 9% of the width instead of 7.5%.
                    ViewX = Device.Info.ScaledScreenSize.Width * ((Device.RuntimePlatform == Device.iOS) ? 0.09 : 0.075);
                    ViewY = Helper.GetDeviceScaledHeight() * 0.025;
                    break;

                case TabbedPageCorners.TopRight:
                    ViewX = Device.Info.ScaledScreenSize.Width * 0.975;
                    ViewY = Helper.GetDeviceScaledHeight() * 0.05;
                    break;

                case TabbedPageCorners.Services:
                    ViewX = App.CurrentApp.PelrevelTabbedPageInstance?.GetNumberOfTabs() == 3 ? Device.Info.ScaledScreenSize.Width * 0.85 : Device.Info.ScaledScreenSize.Width * 0.875; ;
                    ViewY = Helper.GetDeviceScaledHeight();
                    break;
            }

            this.Name = overlayWalkthroughItem.Name;
            this.Description = overlayWalkthroughItem.Description;

            ViewHeight = 7.5f;
            ViewWidth = 7.5f;
            MarginType = MarginTypes.CutAll;
            // The fixed 110-unit circle is centered on the anchor, because circle mode treats the
            // translation point as a center.
            MaskShape = MaskShapes.Circle;
            CircleSize = 110;
            TranslationPointX = (float)ViewX;
            TranslationPointY = (float)ViewY;
            CanvasView.InvalidateSurface();
        }
        /// <summary>
        /// Aims the hole at a live view, reading its position through Helper.FindX and FindY and
        /// its rendered size; nothing changes and no repaint is requested when the view or the name
        /// is null.
        /// </summary>
        public void RedrawMask(WalkthroughItem walkthroughItem)
        {
            if (walkthroughItem.View != null && walkthroughItem.Name != null)
            {
                ViewX = Helper.FindX(walkthroughItem.View);
                ViewY = Helper.FindY(walkthroughItem.View);
                ViewHeight = (float)walkthroughItem.View.Height;
                ViewWidth = (float)walkthroughItem.View.Width;
                this.Name = walkthroughItem.Name;
                this.Description = walkthroughItem.Description;
                // A step is a carousel when its name or the view's ToString text contains
                // "Carousel"; carousels always get a circle and a smaller wash.
                this.Carousel = walkthroughItem.Name.Contains("Carousel") || walkthroughItem.View.ToString().Contains("Carousel");

                MarginType = walkthroughItem.MarginType;
                var buttonX = walkthroughItem.View as Button;
                // Wide or very tall views that are not buttons get a rectangle: a 300×50 view
                // passes 300 > 60, while a 60×60 button gets a 60-unit circle centered at (X + 30,
                // Y + 30).
                if ((ViewWidth > ViewHeight * 1.2f || ViewHeight > Helper.GetDeviceScaledHeight() * 0.25) && buttonX == null && !Carousel)
                {
                    MaskShape = MaskShapes.Rectangle;
                    TranslationPointX = (float)ViewX;
                    TranslationPointY = (float)ViewY;
                    RectTranslationPointX = (float)ViewX + ViewWidth / 2;
                    RectTranslationPointY = (float)ViewY + ViewHeight / 2;
                }
                else
                {
                    MaskShape = MaskShapes.Circle;
                    CircleSize = (walkthroughItem.View.Height + walkthroughItem.View.Width) / 2;

                    TranslationPointX = (float)ViewX + ViewWidth / 2;
                    TranslationPointY = (float)ViewY + ViewHeight / 2;
                }
                CanvasView.InvalidateSurface();
            }
        }

        /// <summary>
        /// Each paint clears to transparent and redraws from the stored properties. The factors map
        /// scaled units to pixels, e.g. a 1080-pixel surface on a 360-unit-wide screen gives a
        /// width factor of 3.
        /// </summary>
        void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            _info = e.Info;
            _surface = e.Surface;
            Canvas = _surface.Canvas;

            Canvas.Clear();

            _heightScaleFactor = (float)(_info.Height) / (float)Helper.GetDeviceScaledHeight();
            _widthScaleFactor = (float)(_info.Width) / (float)Device.Info.ScaledScreenSize.Width;

            switch (MaskShape)
            {
                case MaskShapes.Circle:
                    DrawCircleMask();
                    break;
                case MaskShapes.Rectangle:
                    DrawRectangleMask();
                    break;
            }
        }
        private void DrawCircleMask()
        {
            using (SKPath path = new SKPath())
            {
                // Moves the origin to the hole's center in pixels, so the drawing below happens
                // around (0, 0).
                Canvas.Translate((TranslationPointX) * _widthScaleFactor, (TranslationPointY) * _heightScaleFactor);
                // Taking the larger of the two scaled diameters keeps the hole covering the target
                // when the axis factors differ: 60 units at factors 3 and 2.9 give 180 pixels,
                // radius 90, and center works out to zero.
                var size = Math.Max((float)(CircleSize) * _heightScaleFactor, (float)CircleSize * _widthScaleFactor);

                float radius = (size) / 2f;
                float center = size / 2f - radius;

                path.AddCircle(-center, -center, radius + 0f, SKPathDirection.Clockwise);

                // Difference clipping excludes the hole's interior from every later draw in this
                // paint.
                Canvas.ClipPath(path, SKClipOperation.Difference, false);

                using (var paint = new SKPaint())
                {
                    paint.MaskFilter = SKMaskFilter.CreateBlur(SKBlurStyle.Normal, 15);
                    paint.Style = SKPaintStyle.StrokeAndFill;
                    paint.Color = _walkthroughBackgroundColor.Value;

                    // The blurred wash is a circle large enough to cover the screen around the
                    // hole, with a radius of 0.65 of the screen height in pixels, or 0.575 for
                    // carousels.
                    Canvas.DrawCircle(-center, -center, (float)((Helper.GetDeviceScaledHeight()) * _heightScaleFactor) * (Carousel ? 0.575f : 0.65f), paint);
                    paint.MaskFilter = SKMaskFilter.CreateBlur(SKBlurStyle.Normal, 0);

                    var paint1 = new SKPaint();
                    paint1.Color = _walkthroughHighlightColor.Value;
                    paint1.Style = SKPaintStyle.Fill;
                    // Drawn after the clip, this 1.1× circle shows only as a ring between radius
                    // and 1.1 radius, e.g. 9 pixels wide for radius 90.
                    Canvas.DrawCircle(-center, -center, (radius) * 1.1f, paint1);
                    // Text is requested only when both the name and the description are set.
                    if (Name != null && Description != null)
                    {
                        PositionTextAroundCircle(TranslationPointX, TranslationPointY);
                    }
                }

            }
        }
        /// <summary>
        /// Rectangle variant: clips a rounded hole around the view bounds, centers the wash on the
        /// rectangle, outlines the hole in the highlight color, and asks the page to draw the text
        /// at a height chosen from where the hole sits.
        /// </summary>
        private void DrawRectangleMask()
        {
            using (SKPath path = new SKPath())
            {
                SKRect rect = RectWithMargins();

                path.AddRoundRect(rect, 50, 50, SKPathDirection.Clockwise);

                Canvas.ClipPath(path, SKClipOperation.Difference, false);

                using (var paint = new SKPaint())
                {
                    // Translating to the rectangle's center lets the wash be drawn at (0, 0); the
                    // matching negative translate afterwards returns to absolute pixels, so rect2
                    // lines up with the clipped hole.
                    Canvas.Translate(RectTranslationPointX * _widthScaleFactor, RectTranslationPointY * _heightScaleFactor);

                    paint.MaskFilter = SKMaskFilter.CreateBlur(SKBlurStyle.Normal, 15);
                    paint.Style = SKPaintStyle.StrokeAndFill;
                    paint.Color = _walkthroughBackgroundColor.Value;

                    var centerCircleSize = (float)((Helper.GetDeviceScaledHeight()) * _heightScaleFactor) * (0.5f);
                    Canvas.DrawCircle(0, 0, (float)centerCircleSize, paint);

                    Canvas.Translate(-(RectTranslationPointX * _widthScaleFactor), -(RectTranslationPointY * _heightScaleFactor));
                    paint.MaskFilter = SKMaskFilter.CreateBlur(SKBlurStyle.Normal, 0);
                    paint.Style = SKPaintStyle.StrokeAndFill;
                    paint.Color = _walkthroughHighlightColor.Value;
                    // With the interior clipped away, only the outer half of this 25-pixel stroke,
                    // about 12.5 pixels, stays visible as the border.
                    paint.StrokeWidth = 25;
                    var rect2 = RectWithMargins();
                    Canvas.DrawRoundRect(rect2, 50, 50, paint);
                }
                // Text goes through the page two levels up; with any other ancestor there, no text
                // is drawn.
                if (Parent.Parent is WalkthroughOverlayPage overlayWalkthroughPage)
                {
                    overlayWalkthroughPage.DrawRectText(Name, Description, PositionTextAroundRect(rect));
                }
            }
        }
        /// <summary>
        /// Chooses fractional bounds for the page's DrawText by the quadrant of the circle center
        /// in scaled units: the lower half gets bottom 0.95 and top 0.4, the upper half 0.25 and
        /// 0.6, the right half right 0.9 and left 0.95, and the left half 0.5 and 0.1.
        /// </summary>
        private void PositionTextAroundCircle(float centerX, float centerY)
        {
            float right, bottom, left, top;
            if (centerY > Helper.GetDeviceScaledHeight() / 2)
            {
                bottom = 0.95f;
                top = 0.4f;
            }
            else
            {
                bottom = 0.25f;
                top = 0.6f;
            }

            if (centerX > Device.Info.ScaledScreenSize.Width / 2)
            {
                right = 0.9f;
                left = 0.95f;
            }
            else
            {
                right = 0.5f;
                left = 0.1f;
            }
            if(Parent.Parent is WalkthroughOverlayPage overlayPage)
            {
                overlayPage.DrawText(Name, Description, right, bottom, left, top, Carousel);
            }
            
        }
        /// <summary>
        /// Returns a vertical position as a fraction of the screen height in pixels, putting the
        /// text on the roomier side of the hole. With a 2400-pixel height the midline is 1200: a
        /// hole ending at 600 gives (600 + 1200/2.125) / 2400 ≈ 0.49, and a hole starting at 1500
        /// gives 0.625.
        /// </summary>
        float PositionTextAroundRect(SKRect rect)
        {
            var bisectLine = _heightScaleFactor * ((float)Helper.GetDeviceScaledHeight() / 2f);
            var deviceHeightScaled = (float)Helper.GetDeviceScaledHeight() * _heightScaleFactor;

            if (rect.Bottom < bisectLine)
            {
                return (rect.Bottom + bisectLine / 2.125f) / deviceHeightScaled;
            }
            else if(rect.Top > bisectLine)
            {
                return rect.Top / deviceHeightScaled;
            }
            else
            {
                // For a hole straddling the midline, more space above (Top) than below (height
                // minus Bottom) puts the text at the hole's top, otherwise below it with a smaller
                // offset.
                if(rect.Top > _heightScaleFactor * Helper.GetDeviceScaledHeight() - rect.Bottom)
                {
                    return rect.Top/ deviceHeightScaled;
                }
                else
                {
                    return (rect.Bottom + bisectLine / 2.5f) / deviceHeightScaled;
                }
            }
            
        }

        /// <summary>
        /// Builds the hole rectangle in pixels from the top-left anchor and the view size, then
        /// applies the margin rule. With anchor (20, 100), size 300×50, both factors 3 and CutAll:
        /// left 60+30=90, top 300+30=330, right 960−30=930, bottom 450−30=420.
        /// </summary>
        SKRect RectWithMargins()
        {
            float leftMargin = 0f, rightMargin = 0f, topMargin = 0f, bottomMargin = 0f;
            switch (MarginType)
            {
                case MarginTypes.CutAll:
                    leftMargin = 10 * _widthScaleFactor;
                    topMargin = 10 * _heightScaleFactor;
                    rightMargin = -(10 * _widthScaleFactor);
                    bottomMargin = -(10 * _heightScaleFactor);
                    break;
                case MarginTypes.CutSides:
                    leftMargin = 10 * _widthScaleFactor;
                    rightMargin = -(10 * _widthScaleFactor);
                    break;
                case MarginTypes.CutTopAndBottom:
                    topMargin = 10 * _heightScaleFactor;
                    bottomMargin = -(10 * _heightScaleFactor);
                    break;
                case MarginTypes.ExpandAll:
                    leftMargin = -(10 * _widthScaleFactor);
                    topMargin = -(10 * _heightScaleFactor);
                    rightMargin = 10 * _widthScaleFactor;
                    bottomMargin = 10 * _heightScaleFactor;
                    break;
                case MarginTypes.ExpandSides:
                    leftMargin = -(10 * _widthScaleFactor);
                    rightMargin = 10 * _widthScaleFactor;
                    break;
                case MarginTypes.ExpandTopAndBottom:
                    topMargin = -(10 * _heightScaleFactor);
                    bottomMargin = 10 * _heightScaleFactor;
                    break;
                case MarginTypes.Default:
                    break;
            }
            return new SKRect(TranslationPointX * _widthScaleFactor + leftMargin, TranslationPointY * _heightScaleFactor + topMargin, (TranslationPointX + ViewWidth) * _widthScaleFactor + rightMargin, (TranslationPointY + ViewHeight) * _heightScaleFactor + bottomMargin);
        }
    }
}
