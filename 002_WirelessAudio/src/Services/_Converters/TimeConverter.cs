/*
 * Formats a whole number of seconds as hh:mm:ss for one-way binding; ConvertBack always returns
 * null.
 */
using System;
using System.Windows.Data;

namespace WirelessAudio.Services._Converters
{
    public class TimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // value must be a boxed int, or the unboxing cast throws. For example, 3725 gives
            // 01:02:05; whole days are dropped, so 90000 gives 01:00:00.
            var timespan = TimeSpan.FromSeconds((int)value);
            return string.Format("{0:D2}:{1:D2}:{2:D2}", timespan.Hours, timespan.Minutes, timespan.Seconds);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
