/*
 * Turns a bool binding into a label line-break mode: true gives WordWrap, while false, null or any
 * value that isn't a bool gives NoWrap. The parameter is ignored, and ConvertBack throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Pelrevel.Converters
{
    public class BoolLineBreakConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool? boolValue = value as bool?;
            return (boolValue.HasValue && boolValue.Value) ? LineBreakMode.WordWrap : LineBreakMode.NoWrap;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
}
