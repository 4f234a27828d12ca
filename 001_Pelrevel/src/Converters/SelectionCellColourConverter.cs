/*
 * Maps a boolean selection flag to a colour from the application's resource dictionary, picking
 * the colour pair from the path of a Binding passed as the converter parameter. Unselected cells
 * get "Light", except in the filter case.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Pelrevel.Converters
{
    /// <summary>
    /// Returns a colour resource based on an input boolean
    /// </summary>
    public class SelectionCellColourConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unboxing cast throws on a null or non-boolean value, so the bound property must
            // supply a bool.
            var selected = (bool)value;

            // A parameter that is not a Binding yields a null Path, matches no case and falls
            // through to the default; a plain string parameter behaves this way.
            if((parameter as Binding)?.Path == "SelectedService")
            {
                return !selected ? Application.Current.Resources["Light"] : Application.Current.Resources["CompanyPrimaryColour"];
            }

            if ((parameter as Binding)?.Path == "GradientStartColour")
            {
                return !selected ? Application.Current.Resources["Light"] : Application.Current.Resources["GradientStartColour"];
            }

            if ((parameter as Binding)?.Path == "GradientEndColour")
            {
                return !selected ? Application.Current.Resources["Light"] : Application.Current.Resources["GradientEndColour"];
            }

            if((parameter as Binding)?.Path == "SelectedSort")
            {
                return !selected ? Application.Current.Resources["Light"] : Application.Current.Resources["SelectedSortCellColour"];
            }

            if((parameter as Binding)?.Path == "SelectedFilter")
            {
                return !selected ? Application.Current.Resources["CellBackgroundColour"] : Application.Current.Resources["SelectedFilterCellColour"];
            }

            // Uses the same pair as the SelectedService case, for any unlisted path.
            return !selected ? Application.Current.Resources["Light"] : Application.Current.Resources["CompanyPrimaryColour"];


        }

        /// <summary>
        /// The converter works one way only, so a binding that writes back through it throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
