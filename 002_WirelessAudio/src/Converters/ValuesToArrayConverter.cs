using System;
using System.Windows.Data;

namespace WirelessAudio.Converters
{
    /// <summary>
    /// Hands the bound values on as one object[], the command parameter of SelectSpeakerHelper's
    /// "play on" commands ({target speaker, item}).
    /// </summary>
    public class ValuesToArrayConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return values.Clone();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
