using System;
using System.Globalization;
using Xamarin.Forms;

namespace Pelrevel.Converters
{
    /// <summary>
    /// Converts bool to two numbers defined separated by '|' in the ConvertParameter.
    /// For true, returns the first number in the parameter.
    /// If false, returns the second value
    /// </summary>
    public class BoolNumberConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool? boolValue = value as bool?;

            string stringParam = parameter as string;
            if (String.IsNullOrEmpty(parameter as string))
            {
                throw new ArgumentException("Expected two numbers separated by '|' but got no parameter");
            }

            // For example, "1|0.5" returns 1 for true, and 0.5 for false, null or a non-bool
            // value.
            string[] colours = stringParam.Split('|');
            if (colours.Length != 2)
            {
                throw new ArgumentException("Expected two colour resource names separated by '|' but got '" + parameter + "'");
            }

            if (boolValue.HasValue && boolValue.Value)
            {
                // Single.Parse uses the invariant culture, not the device's culture. So
                // "0.5" parses even where the decimal separator is a comma.
                return Single.Parse(colours[0], CultureInfo.InvariantCulture);
            }
            else
            {
                return Single.Parse(colours[1], CultureInfo.InvariantCulture);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
}
