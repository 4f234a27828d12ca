/*
 * Builds a margin with only a left side: the parameter times the int value. For example, parameter
 * "20" at level 2 gives Thickness(40,0,0,0). A value that isn't an int, or a parameter that
 * doesn't parse as one, throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Pelrevel.Converters
{
    public class LeftMarginMultiplierConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int paddingLevel = (int)value;
            return new Thickness(int.Parse(parameter.ToString()) * paddingLevel, 0,0,0) ;
        }
 
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
