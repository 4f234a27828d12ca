/*
 * Reads named colours from the running application's resource dictionary and offers two small
 * colour calculations. Each property does a fresh lookup and cast on every access, so a missing
 * key or a non-Color entry fails at the access, not at startup. CalculateWeightedColor blends two
 * Xamarin.Forms colours into a SkiaSharp colour, and LightnessFromRGB gives the HSL lightness of
 * integer channels.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using SkiaSharp;

namespace SelfServicePCL
{
    public static class ColourHelper
    {
        /// <summary>
        /// Application.Current must already be set when any of these is read; the
        /// ResourceDictionary indexer throws KeyNotFoundException for an absent key, and the cast
        /// throws if the entry is not a Color.
        /// </summary>
        public static Color ProgressTintColour => (Color)Xamarin.Forms.Application.Current.Resources["ProgressTintColour"];
        public static Color ProgressTrackTintColour => (Color)Xamarin.Forms.Application.Current.Resources["ProgressTrackColour"];
        public static Color MessageErrorColour => (Color)Xamarin.Forms.Application.Current.Resources["MessageErrorColour"];
        public static Color MessageSuccessColour => (Color)Xamarin.Forms.Application.Current.Resources["MessageSuccessColour"];
        public static Color MessageInfoColour => (Color)Xamarin.Forms.Application.Current.Resources["MessageInfoColour"];
        public static Color MessageTextColour => (Color)Xamarin.Forms.Application.Current.Resources["MessageTextColour"];
        public static Color WebLinkColour => (Color)Xamarin.Forms.Application.Current.Resources["WebLinkColour"];
        public static Color TabbedButtonColour => (Color)Xamarin.Forms.Application.Current.Resources["TabbedButtonColour"];
        public static Color Light => (Color)Application.Current.Resources["Light"];
        public static Color Dark => (Color)Application.Current.Resources["Dark"];
        public static Color SeparatorColour => (Color)Application.Current.Resources["SeparatorColour"];
        public static Color DisabledBackgroundColour => (Color)Application.Current.Resources["DisabledBackgroundColour"];
        public static Color HeadingBoxColour => (Color)Application.Current.Resources["HeadingBoxColour"];
        public static Color CirclularLabelBackgroundColour => (Color)Application.Current.Resources["CirclularLabelBackgroundColour"];
        public static Color PdfIconColour => (Color)Application.Current.Resources["PdfIconColour"];
        public static Color UsageIconColour => (Color)Application.Current.Resources["UsageIconColour"];
        public static Color OverLightCriticalTextColour => (Color)Application.Current.Resources["OverLightCriticalTextColour"];
        public static Color ActivitySpinnerColour => (Color)Xamarin.Forms.Application.Current.Resources["ActivitySpinnerColour"];
        public static Color OperatorIconColour => (Color)Application.Current.Resources["OperatorIconColour"];
        public static Color CustomerIconColour => (Color)Xamarin.Forms.Application.Current.Resources["CustomerIconColour"];
        public static Color TabbedButtonSelectedBackgroundColour => (Color)Xamarin.Forms.Application.Current.Resources["TabbedButtonSelectedBackgroundColour"];
        public static Color TabbedButtonDeselectedBackgroundColour => (Color)Xamarin.Forms.Application.Current.Resources["TabbedButtonDeselectedBackgroundColour"];
        public static Color TabbedButtonTextSelectedColour => (Color)Xamarin.Forms.Application.Current.Resources["TabbedButtonTextSelectedColour"];
        public static Color TabbedButtonTextDeselectedColour => (Color)Xamarin.Forms.Application.Current.Resources["TabbedButtonTextDeselectedColour"];
        
        /// <summary>
        /// Xamarin.Forms channels are doubles from 0 to 1, and the weights are not normalised: with
        /// from.R = 1, to.R = 0 and weights 0.5 and 0.5, r is 0.5, while weights that add up to
        /// more than 1 push channels past 1 and rely on the clamp below.
        /// </summary>
        public static SKColor CalculateWeightedColor(Color from, Color to, double weightA, double weightB)
        {
            double r = (from.R * weightA) + (to.R * weightB);
            double g = (from.G * weightA) + (to.G * weightB);
            double b = (from.B * weightA) + (to.B * weightB);
            double a = (from.A * weightA) + (to.A * weightB);
            
            // Scales by 256, floors, then clamps to 0..255: r = 0.5 gives 128, r = 1.0 gives 256
            // and is clamped to 255, and a negative result from negative weights becomes 0.
            byte rb = (byte)Math.Max(0, Math.Min(255, (int)Math.Floor(r * 256)));
            byte gb = (byte)Math.Max(0, Math.Min(255, (int)Math.Floor(g * 256)));
            byte bb = (byte)Math.Max(0, Math.Min(255, (int)Math.Floor(b * 256)));
            byte ab = (byte)Math.Max(0, Math.Min(255, (int)Math.Floor(a * 256)));

            return new SKColor(rb, gb, bb, ab);
        }

        /// <summary>
        /// HSL lightness is the midpoint of the largest and smallest channel, on the same scale as
        /// the input; integer division truncates, so (255, 128, 0) gives 127.
        /// </summary>
        public static int LightnessFromRGB(int r, int g, int b)
        {
            int max = Math.Max(r, Math.Max(g, b));
            int min = Math.Min(r, Math.Min(g, b));
            return (max + min) / 2;
        }
    }
}
