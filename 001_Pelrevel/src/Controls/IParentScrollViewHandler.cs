/*
 * Passes scroll offsets from a child to a parent and resets the parent's scroll, with optional
 * animation.
 */
namespace Pelrevel.Controls
{
    public interface IParentScrollViewHandler
    {
        void HandleScroll(double y, bool isFirst, double maxScroll);
        void ResetScroll(bool animation);
    }
}
