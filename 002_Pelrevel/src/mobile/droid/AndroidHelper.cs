using Android.Util;

namespace pelrevel.mobile.droid
{
    public static class AndroidHelper
    {
        public static string GetDensityString(DisplayMetricsDensity density)
        {

            switch (density)
            {
                case DisplayMetricsDensity.Low:
                    // 120dpi Low density screen[ldpi]  
                    return "low";
                case DisplayMetricsDensity.Medium:
                    // 160dpi Medium density screen[mdpi]
                    return "med";
                case DisplayMetricsDensity.High:
                    // 240dpi High density screen[hdpi]
                    return "high";
                case DisplayMetricsDensity.Xhigh:
                    // 320dpi Extra High density screen[xhdpi]
                    return "xhigh";
                case DisplayMetricsDensity.Xxhigh:
                    // 480dpi Extra Extra High density screen[xxhdpi]
                    return "xxhigh";
                case DisplayMetricsDensity.Xxxhigh:
                    // 640dpi Extra Extra Extra High density screen[xxxhdpi]
                    return "xxxhigh";
                default:
                    return "med";
            }
        }
    }
}
