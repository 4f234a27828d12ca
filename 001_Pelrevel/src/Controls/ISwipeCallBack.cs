/*
 * One callback for each swipe direction and one for no swipe, each given the swiped view.
 */
using Xamarin.Forms;

namespace Pelrevel.Controls
{
    public interface ISwipeCallBack
    {
        void onLeftSwipe(View view);
        void onRightSwipe(View view);
        void onTopSwipe(View view);
        void onBottomSwipe(View view);
        void onNothingSwiped(View view);
    }
}
