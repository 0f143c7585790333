/*
 * Turns a play state into a button label for one-way WPF bindings: true gives "Pause". False, null
 * or any non-bool value gives "Play Radio". ConvertBack always returns null.
 */
using System;
using System.Windows.Data;

namespace WirelessAudio.Services.Pandora
{
    class PlayStatusToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A value that is not a boxed bool counts as not playing.
            bool newValue = (value is bool) ? (bool)value : false;

            if (!newValue)
                return "Play Radio";

            return "Pause";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
           return null;
        }
    }
}
