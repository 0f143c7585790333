/*
 * Turns an item count into the height of an expanded surround group: 31 per item plus a fixed 76
 * header and an 85 bottom area, so three items give 93 + 161 = 254. A null value gives only the 76
 * header, and any value that is not a boxed int fails the cast. ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace WirelessAudio.Views.UserControls.Speaker
{
    public class SurroundHeightConverter : IValueConverter
    {
        private const int DefaultHeight = 76;
        private const int SlaveItemHeight = 31;
        private const int BottomSettingButtonHeight = 85;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return DefaultHeight;
            }

            var count = (int)value;
            var res = SlaveItemHeight*count + DefaultHeight + BottomSettingButtonHeight;
            return res;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
