/*
 * Alarm entry whose button opens a popup holding a scrolling speaker name. The popup is only ever
 * opened here; because StaysOpen is false, WPF closes it when a click lands outside it.
 */
using System.Windows;
using System.Windows.Controls;
using WirelessAudio.Resources;
using WirelessAudio.Controllers.Communicators;

namespace WirelessAudio.Views.Settings.AlarmView
{
    public partial class AlarmEditViewControl : UserControl
    {
        public AlarmEditViewControl()
        {
            InitializeComponent();
        }

        private void ToggleButton_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void openPopup(object sender, RoutedEventArgs e)
        {
            popup.IsOpen = true;
        }
    }
}
