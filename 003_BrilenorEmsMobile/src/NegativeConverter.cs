/*
 * Binding converter that negates boolean values and passes any other value through unchanged.
 */
using System;
using Xamarin.Forms;

namespace Brilenor.Ems.Mobile
{
    public class NegativeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !(value is bool) ? value : !((bool)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Negation is its own inverse, so converting back reuses Convert.
            return Convert(value, targetType, parameter, culture);
        }
    }
}
