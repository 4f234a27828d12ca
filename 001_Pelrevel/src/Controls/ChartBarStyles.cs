/*
 * Two bar drawing styles for a chart: Default or Rounded.
 */
namespace Pelrevel.Controls
{
    public enum ChartBarStyles
    {
        Default,
        Rounded
    }
}
