/*
 * Negates a bool in both directions but passes null through unchanged, so a nullable bool binding,
 * such as a three-state checkbox, keeps its unset value. A non-null non-bool value throws.
 */
using System;
using System.Windows.Data;

namespace WirelessAudio.Converters
{
    public class InvertedNullableBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value != null ? (object)!(bool)value : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value != null ? (object)!(bool)value : null;
        }
    }
}
