/*
 * Lets a ScrollView inside a FormsPullToRefresh hand pull-down drags to that ancestor. On each
 * Down the renderer walks up the Forms tree for the nearest FormsPullToRefresh. When one exists,
 * touch events go through a small state machine: while the view is scrolled to the top and the
 * finger moves down, Move events stop reaching the scroll view and are replayed to the ancestor as
 * synthetic pan events (Started, Running, Completed or Canceled). _refreshStartY records whether a
 * pull is being forwarded, and _prevY gives the direction of each move.
 */
using System;
using Android.Views;
using Pelrevel.Controls;
using Java.Lang;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ParentScrollView), typeof(Pelrevel.Droid.Renderers.ParentScrollViewRenderer))]
namespace Pelrevel.Droid.Renderers
{
    [Android.Runtime.Preserve(AllMembers = true)]
    internal class ParentScrollViewRenderer : ScrollViewRenderer
    {
        /// <summary>
        /// Shared by all instances; gives each forwarded pull a random gesture id.
        /// </summary>
        static readonly Random _randomGenerator = new Random();

        float _prevY;
        /// <summary>
        /// Null while no pull is forwarded. Otherwise it holds the Y where forwarding began, which
        /// is also the threshold for ending it.
        /// </summary>
        float? _refreshStartY;

        ScrollView _scrollView;
        FormsPullToRefresh _refreshView;

        float _startY;
        float _startX;
        /// <summary>
        /// The id carried by every pan event of one forwarded pull.
        /// </summary>
        int _gestureId;

        [Obsolete("For Forms <= 2.4")]
        public ParentScrollViewRenderer() : this(Xamarin.Forms.Forms.Context)
        {
        }

        public ParentScrollViewRenderer(Android.Content.Context context) : base(context)
        {
        }

        protected override void OnElementChanged(VisualElementChangedEventArgs e)
        {
            base.OnElementChanged(e);

            // Null if the new element is not a ScrollView, which makes the ancestor lookup clear
            // _refreshView.
            _scrollView = e.NewElement as ScrollView;
        }

        public override bool DispatchTouchEvent(MotionEvent e)
        {
            if (e.ActionMasked == MotionEventActions.Down)
            {
                // The lookup runs once per gesture, so a change of parent takes effect at the next
                // Down.
                FindPullToRefreshContentView();
            }

            bool result;
            if (_refreshView == null)
            {
                result = base.DispatchTouchEvent(e);
            }
            else
            {
                result = DispatchTouchEventWithParentRefresh(e);
            }

            return result;
        }

        void FindPullToRefreshContentView()
        {
            if (_scrollView != null)
            {
                Element e = _scrollView.Parent;

                // Climbs Parent links until it reaches a FormsPullToRefresh or runs out of
                // parents; _refreshView ends up null when there is none.
                while (e != null && !(e is FormsPullToRefresh))
                {
                    e = e.Parent;
                }

                _refreshView = e as FormsPullToRefresh;
            }
            else
            {
                _refreshView = null;
            }
        }

        bool DispatchTouchEventWithParentRefresh(MotionEvent e)
        {
            bool result = false;

            int topIndex = -1;
            // GetY is relative to this view, in pixels.
            float currentY = e.GetY();

            // If top of ScrollView
            if (_scrollView != null && _scrollView.ScrollY == 0)
            {
                topIndex = 0;
            }

            // Every non-Move event reaches the scroll view. An Up or Cancel during a forwarded
            // pull is also sent to the ancestor, and the pull state is cleared either way.
            if (e.ActionMasked != MotionEventActions.Move)
            {
                result = base.DispatchTouchEvent(e);

                if (_refreshStartY.HasValue)
                {
                    if (e.ActionMasked == MotionEventActions.Up ||
                        e.ActionMasked == MotionEventActions.Cancel)
                    {
                        SendEventToParentPullToRefresh(e, e.ActionMasked);
                    }
                }

                _refreshStartY = null;
            }
            else if (!_refreshStartY.HasValue)
            {
                // Forwarding starts only when the finger moved down since the previous event and
                // ScrollY is 0. For example, Down at y=300 then Move to 310 at the top records
                // 310, sends Started, and keeps this Move from the scroll view.
                if (currentY > _prevY && topIndex == 0)
                {
                    _refreshStartY = currentY;
                    result = SendEventToParentPullToRefresh(e, MotionEventActions.Down);
                }
                else
                {
                    result = base.DispatchTouchEvent(e);
                }
            }
            else if (currentY < _refreshStartY)
            {
                // Dragging back above the start point ends the pull: the ancestor gets Completed
                // and the scroll view gets this Move, so scrolling resumes. For example, start 310
                // then Move to 305.
                _refreshStartY = null;
                SendEventToParentPullToRefresh(e, MotionEventActions.Up);
                result = base.DispatchTouchEvent(e);
            }
            else
            {
                // While still at or below the start, the ancestor gets Running with the offset
                // from the first forwarded point. A Move to 350 after a start of 310 gives dy 40,
                // in raw pixels with no density scaling.
                result = SendEventToParentPullToRefresh(e, MotionEventActions.Move);
            }

            // Saved for every event so the next Move can tell its direction.
            _prevY = currentY;
            return result;
        }

        public bool SendEventToParentPullToRefresh(MotionEvent e, MotionEventActions pseudoAction)
        {
            // With no ancestor found nothing is sent, but true is still returned.
            if (_refreshView != null)
            {
                switch (pseudoAction)
                {
                    case MotionEventActions.Down:
                        {
                            // _startX and _startY come from the Move that began forwarding, so
                            // Running offsets count from there, not from the original Down.
                            _gestureId = _randomGenerator.Next();
                            _startX = (float)e.GetX();
                            _startY = (float)e.GetY();

                            _refreshView.OnPanUpdated(new PanUpdatedEventArgs(GestureStatus.Started, _gestureId, 0, 0));
                            break;
                        }
                    case MotionEventActions.Move:
                        {
                            _refreshView.OnPanUpdated(new PanUpdatedEventArgs(GestureStatus.Running, _gestureId,
                                (e.GetX() - _startX), (e.GetY() - _startY)));
                            break;
                        }
                    case MotionEventActions.Up:
                        {
                            _refreshView.OnPanUpdated(new PanUpdatedEventArgs(GestureStatus.Completed, _gestureId, 0, 0));
                            break;
                        }
                    case MotionEventActions.Cancel:
                        {
                            _refreshView.OnPanUpdated(new PanUpdatedEventArgs(GestureStatus.Canceled, _gestureId, 0, 0));
                            break;
                        }
                }
            }

            return true;
        }
    }
}
