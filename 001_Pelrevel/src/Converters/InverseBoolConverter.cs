using System;
using System.Globalization;
using Xamarin.Forms;

namespace Pelrevel.Converters
{
    /// <summary>
    /// Negates a bool, both ways. A null or non-bool value counts as false, so it gives true.
    /// </summary>
    public class InverseBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value as bool? ?? false);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert(value, targetType, parameter, culture);
        }
    }

    /// <summary>
    /// The same converter under the name some pages use.
    /// </summary>
    public class InverseBooleanConverter : InverseBoolConverter
    {
    }

    /// <summary>
    /// The same converter under the name the Lobster views use.
    /// </summary>
    public class InvertBooleanConverter : InverseBoolConverter
    {
    }
}
