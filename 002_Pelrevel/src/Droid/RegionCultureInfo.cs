using System.Globalization;
using System.Linq;
using Android.OS;
using Pelrevel.Droid;

[assembly: Xamarin.Forms.Dependency(typeof(Pelrevel.Droid.RegionCultureInfo))]
namespace Pelrevel.Droid
{
    /// <summary>
    /// Retrieves the current device's culture information as specified in the device's 
    /// locale and regional information based region and language settings. 
    /// For example, if the device has a region and language of en_GB then the current culture would be en_GB. 
    /// </summary>
    internal class RegionCultureInfo : IRegionCultureInfo
    {
        /// <summary>
        /// Retrieves the current device's culture information as specified in the 
        /// devices location and language settings from Settings->Language and input .
        /// </summary>
        public CultureInfo GetCurrentCultureInfoBasedOnRegion()
        {
            // Returns the .NET current culture, which follows the device language and region
            // settings.
            return CultureInfo.CurrentCulture;
        }
    }
}
