/*
 * Code-behind for the device ID view; besides loading its XAML it only closes its hosting window
 * on cancel.
 */
using System.Windows;
using System.Windows.Controls;

namespace WirelessAudio.Views.Settings.DeviceIDView
{
    /// <summary>
    /// Interaction logic for DeviceIDViewControl.xaml
    /// </summary>
    public partial class DeviceIDViewControl : UserControl
    {
        public DeviceIDViewControl()
        {
            InitializeComponent();
        }


        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Window.GetWindow returns null when the control is not hosted in a window, so this
            // relies on being inside one.
            Window w = Window.GetWindow(this);
            w.Close();
        }


    }
}
