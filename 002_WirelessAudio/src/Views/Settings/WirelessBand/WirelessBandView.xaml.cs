/*
 * Loads the wireless band settings view and provides a cancel handler that closes the surrounding
 * window.
 */
using System.Windows;
using System.Windows.Controls;
using WirelessAudio.Helpers;
using WirelessAudio.Models;
using WirelessAudio.Models.Enums;
using WirelessAudio.Resources;

namespace WirelessAudio.Views.Settings.WirelessBand
{
    /// <summary>
    /// Interaction logic for WirelessBandView.xaml
    /// </summary>
    public partial class WirelessBandView : UserControl
    {
        public WirelessBandView()
        {
            this.InitializeComponent();
        }
        /// <summary>
        /// Looks up the window that contains this control, so cancelling closes the dialog as a
        /// whole.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            var window = Window.GetWindow(this);
            window.Close();
        }
    }
}
