using System;
using System.Globalization;
using Xamarin.Forms;

namespace Pelrevel.Converters
{
    /// <summary>
    /// If the value is not empty or null, the return is true
    /// If the value is an empty string or Null, return False
    /// If the isVisible bool is null or false for any values, return false
    /// </summary>
    public class LabelIsVisibleNotEmptyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The text comes from the parameter and the flag from the value. Text made only of
            // whitespace counts as empty.
            var labelValue = parameter as string ?? ""; 
           return (value as  bool? ?? false) && !String.IsNullOrWhiteSpace(labelValue);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
}
