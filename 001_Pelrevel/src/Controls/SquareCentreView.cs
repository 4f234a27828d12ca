/*
 * Arranges up to three optional views inside a single AbsoluteLayout child: a top band, a bottom
 * band and a square centre between them. Each view setter takes the old view out of the layout,
 * adds the new one and lays everything out again. The layout's SizeChanged event also calls
 * LayoutViews, so positions are recomputed after every resize. LayoutViews caps each band at a
 * quarter of the height, sizes the square to the smaller of the width and the height left over,
 * and gives any spare height to the bands.
 */
using System;
using Xamarin.Forms;

namespace Pelrevel.Controls
{
    /// <summary>
    /// Lays out content centered in a rectangular  grid having optional top and bottom content of natural height and a square centrer that takes up the right of the left over space
    /// </summary>
    public class SquareCentreView : Grid
    {
        View _topView;
        View _centreView;
        View _bottomView;

        /// <summary>
        /// The old view is removed before the new one is added, so replacing a view leaves no stale
        /// child; assigning null only removes it.
        /// </summary>
        public View TopView {
            get{return _topView;}
            set
            {
                if (_topView != null) { _absLayout.Children.Remove(_topView);}
                _topView = value;
                if (_topView != null) { _absLayout.Children.Add(_topView); }
                LayoutViews();
            }
        }

        public View CentreView{
            get{return _centreView;}
            set
            {
                if (_centreView != null) { _absLayout.Children.Remove(_centreView);}
                _centreView = value;
                if (_centreView != null) { _absLayout.Children.Add(_centreView); }
                LayoutViews();
            }
        }

        public View BottomView{
            get{return _bottomView;}
            set
            {
                if (_bottomView != null) { _absLayout.Children.Remove(_bottomView);}
                _bottomView = value;
                if (_bottomView != null) { _absLayout.Children.Add(_bottomView); }
                LayoutViews();
            }
        }

        AbsoluteLayout _absLayout;

        public SquareCentreView ()
        {
            // The background colour is copied once here, so later changes to this grid's
            // BackgroundColor do not reach the inner layout.
            _absLayout = new AbsoluteLayout { BackgroundColor = this.BackgroundColor };
            _absLayout.SizeChanged += AbsLayoutSizeChanged;

            this.Children.Add (_absLayout);
        }

        void AbsLayoutSizeChanged(object sender, EventArgs e)
        {
            LayoutViews();
        }

        public void LayoutViews()
        {
            // Before the first layout pass the size is not yet positive; the SizeChanged handler
            // calls this again once it is.
            if (_absLayout.Height <= 0 || _absLayout.Width <= 0)
                return;

            double topHeight = 0;
            double bottomHeight = 0;

            // Each band gets at most a quarter of the height, so the square always has at least
            // half of it.
            var maxTopBottom = _absLayout.Height /4;
            if (TopView != null)
            {
                var topSize = TopView.Measure(_absLayout.Width,maxTopBottom);
                topHeight = Math.Min(topSize.Request.Height, maxTopBottom);
            }

            if (BottomView != null)
            {
                var bottomSize = BottomView.Measure(_absLayout.Width,maxTopBottom);
                bottomHeight = Math.Min(bottomSize.Request.Height, maxTopBottom);
            }

            var measuredHeight = topHeight + bottomHeight;

            var remainingHeight = _absLayout.Height - measuredHeight;

            // Example: for a 300 wide by 600 high layout, top requests 100 and bottom 50. The cap
            // is 150, measured is 150, remaining is 450, the square is 300 and unused is 150.
            var size = Math.Min(_absLayout.Width, remainingHeight);

            var unusedHeight = _absLayout.Height - (size + measuredHeight);

            //if space is available take it up by includin it in top and bottom heights
            if (unusedHeight > 0)
            {
                // The top band gets a share of the spare height in proportion to its size, and the
                // bottom band gets whatever is left. Continuing the example: top becomes 100 + 150
                // × (100/150) = 200 and bottom becomes 600 − (300 + 200) = 100. With no bands, the
                // spare height stays unused and the square is centred.
                if (topHeight > 0) { topHeight += unusedHeight * (topHeight / measuredHeight); }
                if (bottomHeight > 0){bottomHeight = _absLayout.Height -(size + topHeight);}
            }

            measuredHeight = topHeight + bottomHeight;

            remainingHeight = _absLayout.Height - measuredHeight;

            if (TopView != null)
            {
                AbsoluteLayout.SetLayoutBounds(TopView, new Rectangle(0, 0, _absLayout.Width, topHeight));
            }

            if (BottomView != null)
            {
                AbsoluteLayout.SetLayoutBounds(BottomView, new Rectangle(0, _absLayout.Height - bottomHeight, _absLayout.Width, bottomHeight));
            }

            if (CentreView != null)
            {
                // The square is centred across the width and centred vertically between the bands.
                // In the example, remaining is 300, so y = 200 + 150 − 150 = 200.
                AbsoluteLayout.SetLayoutBounds(CentreView, new Rectangle((_absLayout.Width - size)/2, (topHeight + (remainingHeight/2)) - (size/2), size, size));
            }


        }
    }
}
