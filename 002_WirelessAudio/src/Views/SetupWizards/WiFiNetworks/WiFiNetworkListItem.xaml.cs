/*
 * Code-behind for one entry in the Wi-Fi network list; it loads its XAML, and its two event
 * handlers take no action.
 */
using System.Windows;

namespace WirelessAudio.Views.SetupWizards.WiFiNetworks
{
    /// <summary>
    /// Interaction logic for WiFiNetworkListItem.xaml
    /// </summary>
    public partial class WiFiNetworkListItem : System.Windows.Controls.UserControl
    {
        public WiFiNetworkListItem()
        {
            this.InitializeComponent();
        }

        private void onRoleBack(object sender, RoutedEventArgs e)
        {
        }

        private void onSelected(object sender, RoutedEventArgs e)
        {
        }
    }
}
