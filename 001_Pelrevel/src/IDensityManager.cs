/*
 * Returns the device's screen density as a string.
 */
namespace Pelrevel
{
    public interface IDensityManager
    {
        string GetDensity();
    }
}
