/*
 * Picks a device's text brush by comparing two bound devices: the accent brush when both have the
 * same MAC, and the dark brush otherwise.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using Brushes = System.Windows.Media.Brushes;
using WirelessAudio.Devices;

namespace WirelessAudio.Converters
{
    public class ForegroundConverter : IMultiValueConverter
    {
        readonly string _btnCoreBackgroundColor = "#292929";
        readonly string _btnHoverForegroundColor = "#327BE8";

        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            var values = value;
            if (values != null)
            {
                // The first value is the device being tested and the second is the one it is
                // compared against. Both must be IDevice or the dark brush is used, and an array
                // with fewer than two items throws on indexing.
                var mcDevice = values[0] as IDevice;

                var speaker = values[1] as IDevice;

                if (mcDevice != null && speaker != null)
                {
                    // MACs are compared ordinally and case-sensitively.
                    if (String.Equals(mcDevice.MAC, speaker.MAC))
                    {
                        var result = new BrushConverter().ConvertFrom(_btnHoverForegroundColor);
                        return result;
                    }
                }
            }
            // The hex strings are parsed into brushes by BrushConverter on every call.
            return new BrushConverter().ConvertFrom(_btnCoreBackgroundColor);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
