using System;
using System.Globalization;
using Xamarin.Forms;

namespace Pelrevel.Converters
{
    /// <summary>
    /// Converts bool to two colours defined in global resources settings.
    /// For true, returns the first colour in the parameter, which is used
    /// As a resource name. If false, returns the second value as a resource name
    /// </summary>
    public class BoolColourConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool? boolValue = value as bool?;

            string stringParam = parameter as string;
            // A missing or empty parameter throws, as does one that does not split into exactly
            // two names.
            if (String.IsNullOrEmpty(parameter as string))
            {
                throw new ArgumentException("Expected two colour resource names separated by '|' but got no parameter");
            }

            string[] colours = stringParam.Split('|');
            if (colours.Length != 2)
            {
                throw new ArgumentException("Expected two colour resource names separated by '|' but got '" + parameter + "'");
            }

            // A null or non-bool value counts as false. For example, "On|Off" with null returns
            // the Off resource. A name missing from Resources throws.
            if (!boolValue.HasValue || !boolValue.Value)
            {
                return Application.Current.Resources[colours[1]];
            }

            return Application.Current.Resources[colours[0]];
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
}
