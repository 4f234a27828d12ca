using System;
using System.Globalization;
using Xamarin.Forms;

namespace Pelrevel.Converters
{
    /// <summary>
    /// This class is converting the value from bool to a Thickness. A thickness in Xaml, appart from the
    /// renderings, let us add margin in definitions like this: [left, top, right, bottom].
    ///
    /// This bool for the top value will let us add differents top paddings if the page has a Label at the Top
    /// That will break de boundaries of the Grid on which a element is placed.
    /// </summary>
    class BoolMarginConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a bool. A null or non-bool value throws on this cast.
            bool isTopLabel = (bool) value;
            // The parameter is expected to be a Binding, and only its Path text is compared. It is
            // used as a key, not bound.
            if ((parameter as Binding)?.Path == "OverviewHeader")
            {
                if (isTopLabel)
                {
                    return new Thickness(10, 0, 10, 0);
                }
                else
                {
                    return new Thickness(10, 0, 10, 10);
                }
            }
            else
            if ((parameter as Binding)?.Path == "GatewayOptionGrid")
            {
                if (isTopLabel)
                {
                    return new Thickness(15, 0, 0, 0);
                }
                else
                {
                    return new Thickness(0, 0, 0, 0);
                }
            }
            else
            if ((parameter as Binding)?.Path == "GatewayOptionLabel")
            {
                if (isTopLabel)
                {
                    return new Thickness(0, 10, 0, 0);
                }
                else
                {
                    // With no top label, the gateway label is pushed down 25 on iOS and 22.5 on
                    // other platforms.
                    if (Device.RuntimePlatform == "iOS")
                    {
                        return new Thickness(0, 25, 0, 0);
                    }
                    else
                    {
                        return new Thickness(0, 22.5, 0, 0);
                    }
                }
            }
            else
            {
                // Unknown paths, or a parameter that is not a Binding, give a zero margin.
                return new Thickness(0, 0, 0, 0);
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
}
