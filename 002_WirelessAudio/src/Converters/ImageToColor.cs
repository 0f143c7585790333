/*
 * Two value converters that return a fixed color whatever the bound value is.
 * ImageToProminentColor gives cyan and ImageToLessProminentColor gives light blue.
 */
using System;
using System.Globalization;
using System.Net;
using System.Windows.Data;
using System.Windows.Media;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace WirelessAudio.Converters
{
    public class ImageToProminentColor : IValueConverter
    {
        private WebResponse response;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value, target type, parameter and culture are all ignored, and the same Color
            // comes back on every call.
            return Colors.Cyan;
        }

        private void FinishWebRequest(IAsyncResult result)
        {
            try
            {
                response = (result.AsyncState as WebRequest).EndGetResponse(result);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Binding back yields the integer 0 rather than anything derived from the input.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return 0;
        }
    }

    public class ImageToLessProminentColor : IValueConverter
    {

        private WebResponse response;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // This follows the same fixed behaviour as the converter above, but returns light blue
            // instead of cyan.
            return Colors.LightBlue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // As above, binding back yields the integer 0.
            return 0;
        }
        private void FinishWebRequest(IAsyncResult result)
        {
            try
            {
                response = (result.AsyncState as WebRequest).EndGetResponse(result);
            }
            catch
            {
            }
        }
    }
}
