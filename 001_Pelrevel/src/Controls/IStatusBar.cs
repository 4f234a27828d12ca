/*
 * Reports the status bar height as an integer.
 */
namespace Pelrevel.Controls
{
    public interface IStatusBar
    {
        int GetHeight();
    }
}
