/*
 * Code-behind for the alarm window, which parents itself to the application's main window, plus a
 * converter that pads alarm time parts to two digits.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using WirelessAudio.Helpers.DispatcherWrapper;
using WirelessAudio.ViewModels;

namespace WirelessAudio.Views.Settings.AlarmView
{
    /// <summary>
    /// Interaction logic for AlarmWindow.xaml
    /// </summary>
    public partial class AlarmWindow : Window
    {
        public AlarmWindow()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
        }
    }

    public class AlarmTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Casts the bound value to Int32 and formats it with D2, so 7 becomes "07" and 12
            // stays "12"; a value that is not a boxed int throws InvalidCastException.
            return string.Format("{0:D2}", (Int32)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
