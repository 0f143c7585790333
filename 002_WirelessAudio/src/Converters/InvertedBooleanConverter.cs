/*
 * Binding converter that negates a bool in both directions, so ConvertBack undoes Convert. A null
 * or non-bool value throws when it is cast.
 */
using System;
using System.Windows.Data;

namespace WirelessAudio.Converters
{
    public class InvertedBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !(bool)value;
        }
    }
}
