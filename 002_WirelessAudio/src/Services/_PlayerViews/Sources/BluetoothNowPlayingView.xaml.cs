/*
 * Code-behind for the Bluetooth now-playing control; the constructor only loads its XAML layout
 * through InitializeComponent.
 */
using System.Windows.Controls;
using System.Windows;
using WirelessAudio.PrimitivesMVVM;

namespace WirelessAudio.Services._PlayerViews.Sources
{
    /// <summary>
    /// Interaction logic for BluetoothNowPlayingView.xaml
    /// </summary>
    public partial class BluetoothNowPlayingView : UserControl
    {
        public BluetoothNowPlayingView()
        {
            this.InitializeComponent();
        }
    }
}
