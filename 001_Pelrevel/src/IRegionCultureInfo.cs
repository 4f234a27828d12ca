/*
 * Supplies the CultureInfo chosen from the device's current region.
 */
using System.Globalization;

namespace Pelrevel
{
    public interface IRegionCultureInfo
    {
        CultureInfo GetCurrentCultureInfoBasedOnRegion();
    }
}
