/*
 * Keeps the pull-to-refresh layout from taking over a gesture once the finger has moved sideways
 * past the device touch slop, so the child views keep sideways drags. Each Down records the
 * starting X and clears the declined flag. Later Move events are measured against that start.
 * Every other case falls through to the base interception logic.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Refractored.XamForms.PullToRefresh.Droid;
using Android.Runtime;
using Android.Views;
using Android.Content;

namespace Pelrevel.Droid.Renderers
{
    [Preserve(AllMembers = true)]
    class CustomPullToRefreshRenderer : PullToRefreshLayoutRenderer
    {
        int _touchSlop;
        float _prevX;
        bool _declined;

        [Obsolete("For Forms <= 2.4")]
        public CustomPullToRefreshRenderer()
            : this(Forms.Context)
        {
            
        }

        public CustomPullToRefreshRenderer(Context context)
        {
            // ScaledTouchSlop is already in pixels for this device, so it can be compared directly
            // with GetX values.
            _touchSlop = ViewConfiguration.Get(context).ScaledTouchSlop;
        }

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            switch (ev.Action)
            {
                case MotionEventActions.Down:
                    _prevX = ev.GetX();
                    _declined = false;
                    break;

                case MotionEventActions.Move:
                    // Once declined, the rest of the gesture is never intercepted, even if the
                    // finger drifts back near the start.
                    if (_declined)
                    {
                        return false;
                    }
                    var nowX = ev.GetX();
                    var diff = Math.Abs(nowX - _prevX);
                    // With a slop of 24, a 30-pixel sideways move declines, while a 20-pixel move
                    // still leaves the decision to the base.
                    if (diff > _touchSlop)
                    {
                        _declined = true;
                        return false;
                    }
                    break;
            }

            return base.OnInterceptTouchEvent(ev);
        }
    }
}
