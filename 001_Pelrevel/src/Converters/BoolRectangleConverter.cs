/*
 * Builds a bounds rectangle from a bool flag that marks a top label, but only when the parameter
 * is a Binding whose Path is exactly "CarouselTopText". Any other parameter gives an all-zero
 * rectangle.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using pelrevel.mobile.BusinessLayer;

namespace Pelrevel.Converters
{
    class BoolRectangleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unboxing cast throws if the value is null or isn't a bool.
            bool hasTopLabel = (bool)value;
            if ((parameter as Binding)?.Path == "CarouselTopText" )
            {
                var height = hasTopLabel ?  50 : 25;
                // For example, a scaled width of 360 and a top label give width 340 and height 50.
                // Without a top label the height is 25.
                var width = (float)Helper.GetDeviceScaledWidth() - 20;
                return new Rectangle(0.5, 1, width, height);
            }
            else{
                return new Rectangle(0,0,0,0);
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
}
