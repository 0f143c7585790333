/*
 * Code-behind for the alarm view user control; its constructor only loads the XAML-defined
 * content, so its behaviour comes from the markup.
 */
using System.Windows;
using System.Windows.Controls;

using WirelessAudio.Helpers.DispatcherWrapper;
using WirelessAudio.ViewModels;

namespace WirelessAudio.Views.Settings.AlarmView
{
    /// <summary>
    /// Interaction logic for AlarmViewControl.xaml
    /// </summary>
    public partial class AlarmViewControl : UserControl
    {
        public AlarmViewControl()
        {
            this.InitializeComponent();
        }
    }
}
