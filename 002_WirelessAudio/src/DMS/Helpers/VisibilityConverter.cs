/*
 * Maps a bool binding to Visibility and back.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace WirelessAudio.DMS.Helpers
{
    public class VisibilityConverter : IValueConverter
    {
        private Visibility True
        {
			get;set;
		}

        private Visibility False
        {
            get; set;
        }

		/// <summary>
		/// False maps to Hidden, which keeps the element's layout space, not Collapsed.
		/// </summary>
		public VisibilityConverter()
		{
            True = Visibility.Visible;
            False = Visibility.Hidden;
		}

        public object Convert(object value, Type targetType, object param, System.Globalization.CultureInfo culture)
        {
            // The unboxing cast throws if the bound value is null or not a bool.
            bool val = (bool)value;
            return val ? True : False;
        }

        public object ConvertBack(object value, Type targetType, object param, System.Globalization.CultureInfo culture)
        {
            // Only Visible maps back to true; Hidden and Collapsed both give false.
            if (True == (Visibility)value)
                return true;
            return false;
        }
    }
}
