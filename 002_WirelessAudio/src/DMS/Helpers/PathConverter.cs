using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace WirelessAudio.DMS.Helpers
{
    /// <summary>
    /// Shortens a path longer than 100 characters.
    /// </summary>
    [ValueConversion(typeof(string), typeof(object))]
    public sealed class PathConverter : IValueConverter
    {
        /// <summary>
        /// A null or non-string value gives DependencyProperty.UnsetValue, so the binding falls
        /// back to its fallback value. A 150-character path returns its first 100 characters plus
        /// "...", 103 in all. A path of exactly 100 characters is returned unchanged.
        /// </summary>
        public object Convert(object value, Type targetType,
                              object parameter, CultureInfo culture)
        {
            string path = value as string;

            if (path == null)
                return DependencyProperty.UnsetValue;
            if (path.Length > 100)
            {
                return path.Substring(0, 100) + "...";
            }
            
            return path;
        }

        public object ConvertBack(object value, Type targetType,
                                  object parameter, CultureInfo culture)
        {
            // The converter works one way only, so any two-way binding on it throws here.
            throw new NotImplementedException("This converter cannot be used "
                                              + "in two-way binding.");
        }
    }
}
