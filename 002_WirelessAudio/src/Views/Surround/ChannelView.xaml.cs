/*
 * Converts a bound value into a packaged PNG image whose file name is the converter parameter
 * followed by the value; converting back always yields null.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace WirelessAudio.Views.Surround
{
    public class ChannelConverter : System.Windows.Data.IValueConverter
    {
         #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter,System.Globalization.CultureInfo culture)
        {
            // For example, parameter "Front" with value 3 loads /Resources/Images/Front3.png, and
            // a null value falls back to Front1.png; the parameter must be non-null, since
            // ToString is called on it.
            return value != null ? new BitmapImage(new Uri("/Resources/Images/" + parameter.ToString() + value.ToString() + ".png", UriKind.Relative)) : new BitmapImage(new Uri("/Resources/Images/" + parameter.ToString() + "1.png", UriKind.Relative));
        }

        public object ConvertBack(object value, Type targetTypes, object parameter,System.Globalization.CultureInfo culture)
        {
            return null;
        }
        #endregion
    }
}
