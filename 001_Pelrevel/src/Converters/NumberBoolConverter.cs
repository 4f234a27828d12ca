using System;
using System.Globalization;
using Xamarin.Forms;

namespace Pelrevel.Converters
{
    /// <summary>
    /// Converts a number to bool: true when it is at most the number given as ConverterParameter.
    /// PopupView uses it with 200 to show its confirmation message on standard pop-ups, the
    /// complement of the second and third messages it shows above 200.
    /// </summary>
    public class NumberBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Convert.ToDouble(value, culture) <= System.Convert.ToDouble(parameter, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
