/*
 * Hides the row context menu when the bound item is null or is an ArtistListItem, and shows it for
 * every other item. It works in one direction only: converting back throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows;
using WirelessAudio.Services._ServiceBase.ListItemsModels;

namespace WirelessAudio.Services._ServiceBase.Styles
{
    public class ContextMenuVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return Visibility.Collapsed;
            }
            // The check uses the exact runtime type, so a class derived from ArtistListItem would
            // still get a visible menu.
            if (value.GetType() == typeof(ArtistListItem))
            {
                return Visibility.Collapsed;
            }

            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
