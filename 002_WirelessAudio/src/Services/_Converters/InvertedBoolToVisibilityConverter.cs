/*
 * Shows an element when a bound bool is false and collapses it when true, the reverse of the usual
 * bool-to-visibility mapping. Input of the wrong type, null included, gives Collapsed one way and
 * false the other.
 */
#region Using Directives

using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

#endregion

namespace WirelessAudio.Services._Converters {
    /// <summary>
    /// Converts bool to System.Windows.Visibility
    /// </summary>
    public class InvertedBoolToVisibilityConverter : IValueConverter {
        #region Public Methods (2)

        /// <summary>
        /// Converts bool value to System.Windows.Visibility
        /// </summary>
        /// <param name="value">bool value for conversion</param>
        /// <param name="targetType">Must be System.Windows.Visibility</param>
        /// <param name="parameter">not used</param>
        /// <param name="culture">not used</param>
        /// <returns>System.Windows.Visibility</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            if (value is bool) {
                return ((bool)value) ? Visibility.Collapsed : Visibility.Visible;
            }
            return Visibility.Collapsed;
        }

        /// <summary>
        /// Converts System.Windows.Visibility back to bool
        /// </summary>
        /// <param name="value">System.Windows.Visibility value</param>
        /// <param name="targetType">Must be bool</param>
        /// <param name="parameter">not used</param>
        /// <param name="culture">not used</param>
        /// <returns>bool</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            if (value is Visibility) {
                // Both Hidden and Collapsed map back to true, so a Hidden value round-trips as
                // true and then converts to Collapsed.
                return ((Visibility)value == Visibility.Visible) ? false : true;
            }
            return false;
        }
        #endregion Public Methods
    }
}
