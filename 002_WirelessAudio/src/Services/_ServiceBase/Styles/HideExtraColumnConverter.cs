/*
 * Returns the width left for a filler column: the ListView's width minus every column that has a
 * fixed width, minus a 5-pixel margin.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace WirelessAudio.Services._ServiceBase.Styles
{
    class HideExtraColumnConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            ListView listView = value as ListView;

            double totalWidth = listView.Width;
            GridView gridView = listView.View as GridView;
            for (int i = 0; i < gridView.Columns.Count; i++)
                if (!double.IsNaN(gridView.Columns[i].Width))
                    totalWidth -= gridView.Columns[i].Width;
            return totalWidth - 5;

        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way binding only, so no value flows back.
            return null;
        }
    }
}
