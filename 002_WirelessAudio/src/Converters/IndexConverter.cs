/*
 * Turns a ListViewItem into its one-based row number for display, for one-way bindings only.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using WirelessAudio.Models.Players;

namespace WirelessAudio.Converters
{
    public class IndexConverter :  IValueConverter
    {

        public object Convert(object value, Type TargetType, object parameter, CultureInfo culture)
        {
            var item = value as ListViewItem;
            int index = 0;
            if(item != null)
            {
                var listView = ItemsControl.ItemsControlFromItemContainer(item) as ListView;
                // IndexFromContainer gives -1 for an item it cannot find, so that case yields 0,
                // as does any value that is not a ListViewItem. The third row gives 2 + 1 = 3.
                if (listView != null)
                    index = listView.ItemContainerGenerator.IndexFromContainer(item) + 1;
            }return index;
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            // A two-way binding through this converter throws here.
            throw new NotSupportedException();
        }
    }
}
