/*
 * Turns a fast horizontal fling into a swipe callback. The gesture detector calls OnFling, and
 * only flings faster than the threshold reach the callback, which gets true for a leftward swipe.
 */
using System;
using Android.Views;

namespace Pelrevel.Droid.Renderers
{
    public class CardsGestureListener : GestureDetector.SimpleOnGestureListener
    {
        const int SwipeVelocity = 800;
        readonly Action<bool> _onSwiped;

        public CardsGestureListener(Action<bool> onSwiped)
        {
            _onSwiped = onSwiped;
        }

        public override bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
        {
            // Only horizontal speed is tested, in pixels per second. For example, velocityX -1200
            // passes and reports true, while 500 is ignored and returns false, so the event is not
            // consumed.
            if (Math.Abs(velocityX) > SwipeVelocity)
            {
                _onSwiped(velocityX < 0);
                return true;
            }

            return false;
        }
    }
}
