/*
 * Turns a pan gesture on a view into one direction callback. The constructor attaches a new pan
 * recognizer to the given view and routes its updates to the handler here. The handler keeps the
 * latest pan totals in two fields and, when the gesture completes, reports left, right, top,
 * bottom or no swipe to the ISwipeCallBack passed in.
 */
using Pelrevel.Views;
using System;
using Xamarin.Forms;

namespace Pelrevel.Controls
{
    public class SwipeListener : PanGestureRecognizer
    {
        private ISwipeCallBack mISwipeCallback;
        /// <summary>
        /// Latest TotalX and TotalY of the current pan in device-independent units; they persist
        /// between gestures and are overwritten at the next Started.
        /// </summary>
        double translatedX;
        double translatedY;

        public SwipeListener(View view, ISwipeCallBack iSwipeCallBack)
        {
            mISwipeCallback = iSwipeCallBack;
            PanGestureRecognizer pan = new PanGestureRecognizer();
            pan.PanUpdated += OnPanUpdated;
            view.GestureRecognizers.Add(pan);
        }

        private void OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            // sender is the view the recognizer was added to, passed on so the callback knows
            // which view was swiped.
            var view = (View)sender;
            switch (e.StatusType)
            {
                // Started and Running write the stored offsets, and Completed classifies the pan by
                // the last totals, so one drag calls one callback.
                case GestureStatus.Started:
                    // Store the current position
                    try
                    {
                        translatedX = e.TotalX;
                        translatedY = e.TotalY;
                    }
                    catch (Exception)
                    {
                    }

                    break;
                case GestureStatus.Running:
                    translatedX = e.TotalX;
                    translatedY = e.TotalY;
                    break;
                case GestureStatus.Completed:
                    // The larger axis wins by strict comparison: totals (-80, 20) give a left
                    // swipe and (0, 50) a bottom one, while equal magnitudes such as (30, -30), or
                    // no movement at all, fall through to onNothingSwiped.
                    if (translatedX < 0 && Math.Abs(translatedX) > Math.Abs(translatedY))
                    {
                        mISwipeCallback.onLeftSwipe(view);
                    }
                    else if (translatedX > 0 && translatedX > Math.Abs(translatedY))
                    {
                        mISwipeCallback.onRightSwipe(view);
                    }
                    else if (translatedY < 0 && Math.Abs(translatedY) > Math.Abs(translatedX))
                    {
                        mISwipeCallback.onTopSwipe(view);

                    }
                    else if (translatedY > 0 && translatedY > Math.Abs(translatedX))
                    {
                        mISwipeCallback.onBottomSwipe(view);
                    }
                    else
                    {
                        mISwipeCallback.onNothingSwiped(view);
                    }
                    break;
            }
        }
    }
}
