/*
 * Hands downward drags at the top of a ListView to an enclosing FormsPullToRefresh. On each Down
 * the renderer finds the nearest such ancestor, and while the first row is visible a downward drag
 * is replayed to it as synthetic pan events instead of scrolling the list. Once a pull has
 * started, OnInterceptTouchEvent claims the rest of the gesture so the row views stop receiving
 * it. Running offsets are converted from pixels to density-independent units using the density
 * read in the constructor.
 */
using System;
using Android.Views;
using Pelrevel;
using Pelrevel.Controls;
using Pelrevel.Droid.Renderers;
using Java.Lang;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(TemplateListView), typeof(TemplateListViewRenderer))]
namespace Pelrevel.Droid.Renderers
{
    [Android.Runtime.Preserve(AllMembers = true)]
    public class TemplateListViewRenderer : ListViewRenderer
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

        ListView _listView;
        FormsPullToRefresh _refreshView;

        float _startY;
        float _startX;
        int _gestureId;

        /// <summary>
        /// Pixels per density-independent unit, read once from the constructor's context and used
        /// to divide the Running offsets.
        /// </summary>
        double _density;

        /// <summary>
        /// Set by the Move that starts forwarding and cleared only by the next Down, so it stays
        /// true even after a pull ends by dragging back up.
        /// </summary>
        bool gestureHasMovedRefresh;

        [Obsolete("For Forms <= 2.4")]
        public TemplateListViewRenderer() : this(Xamarin.Forms.Forms.Context)
        {
        }

        public TemplateListViewRenderer(Android.Content.Context context) : base(context)
        {
            _density = context.Resources.DisplayMetrics.Density;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<ListView> e)
        {
            base.OnElementChanged(e);

            _listView = e.NewElement;
        }

        public override bool OnInterceptTouchEvent(MotionEvent e)
        {
            // A new gesture clears the flag; the null-conditional keeps a null event from throwing
            // here.
            if(e?.ActionMasked == MotionEventActions.Down)
            {
                gestureHasMovedRefresh = false;
            }

            // Intercepting sends the rest of the gesture to this list instead of its row views, so
            // a row does not react to a pull.
            if (gestureHasMovedRefresh)
            {
                return true;
            }

            return base.OnInterceptTouchEvent(e);
        }

        public override bool DispatchTouchEvent(MotionEvent e)
        {

            if (e.ActionMasked == MotionEventActions.Down)
            {
                // The ancestor lookup runs once per gesture, so a change of parent takes effect at
                // the next Down.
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
            if (_listView != null)
            {
                // Climbs Parent links until it reaches a FormsPullToRefresh or runs out of
                // parents; _refreshView ends up null when there is none.
                Element e = _listView.Parent;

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

            float currentY = e.GetY();
            // FirstVisiblePosition 0 means the first row is at least partly on screen, which
            // counts as the top here.
            int firstVisiblePos = Control.FirstVisiblePosition;

            // Every non-Move event reaches the list. An Up or Cancel during a forwarded pull is
            // also sent to the ancestor, and the pull state is cleared either way.
            if (e?.ActionMasked != MotionEventActions.Move)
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
                // For example, Down at y=200 then Move to 215 with row 0 visible: 215 > 200, so
                // forwarding starts at 215, Started is sent, and the flag makes later intercept
                // calls claim the gesture.
                if (currentY > _prevY && firstVisiblePos == 0)
                {
                    gestureHasMovedRefresh = true;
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
                // and the list gets this Move, so scrolling resumes.
                _refreshStartY = null;
                SendEventToParentPullToRefresh(e, MotionEventActions.Up);
                result = base.DispatchTouchEvent(e);
            }
            else
            {
                result = SendEventToParentPullToRefresh(e, MotionEventActions.Move);
            }

            // Saved for every event so the next Move can tell its direction.
            _prevY = currentY;
            return result;
        }

        public bool SendEventToParentPullToRefresh(MotionEvent e, MotionEventActions pseudoAction)
        {
            if (_refreshView != null)
            {
                switch (pseudoAction)
                {
                    case MotionEventActions.Down:
                        {
                            _gestureId = _randomGenerator.Next();
                            _startX = (float)e.GetX();
                            _startY = (float)e.GetY();

                            _refreshView.OnPanUpdated(new PanUpdatedEventArgs(GestureStatus.Started, _gestureId, 0, 0));
                            break;
                        }
                    case MotionEventActions.Move:
                        {
                            // Offsets count from the Move that began forwarding, divided by
                            // density. At density 2, a finger 80 px below the start point gives
                            // scaledDeltaY 40.
                            double scaledDeltaX = (e.GetX() - _startX) / _density;
                            double scaledDeltaY = (e.GetY() - _startY) / _density;

                            _refreshView.OnPanUpdated(new PanUpdatedEventArgs(GestureStatus.Running, _gestureId,
                                scaledDeltaX, scaledDeltaY));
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

            // True is returned even when no ancestor was found and nothing was sent.
            return true;
        }
    }
}
