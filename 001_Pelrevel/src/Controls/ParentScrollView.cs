/*
 * Scrolls this view by the change between successive y positions passed to HandleScroll,
 * remembering the last one, so each gesture's first call must pass isFirst.
 */
using Xamarin.Forms;

namespace Pelrevel.Controls
{
    public class ParentScrollView : ScrollView, IParentScrollViewHandler
    {
        private double _prevY;

        public virtual void HandleScroll(double y, bool isFirst, double maxScroll)
        {
            if (isFirst)
            {
                _prevY = 0;
            }

            // Example: ScrollY 100, previous y 30, new y 40 gives 90.
            var newY = ScrollY + _prevY - y;

            _prevY = y;

            if (Content == null || newY > Content.Height - Height)
            {
                return;
            }

            if (newY >= -maxScroll)
            {
                ScrollToAsync(0, newY / 1.01, false);
            }
        }

        public virtual void ResetScroll(bool animation)
        {
            ScrollToAsync(0, 0, animation);
        }
    }
}
