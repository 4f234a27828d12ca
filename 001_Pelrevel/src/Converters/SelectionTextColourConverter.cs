using System;
using System.Globalization;
using Xamarin.Forms;

namespace Pelrevel.Converters
{
    /// <summary>
    /// Text colour for a cell coloured by SelectionCellColourConverter: Light on a selected cell,
    /// Dark otherwise.
    /// </summary>
    public class SelectionTextColourConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as bool? ?? false) ? Application.Current.Resources["Light"] : Application.Current.Resources["Dark"];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
