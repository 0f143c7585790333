/*
 * Code-behind for the USB now-playing screen; its constructor only loads the layout declared in
 * its markup.
 */
using System.Windows.Controls;

namespace WirelessAudio.Services._PlayerViews.Sources
{
    /// <summary>
    /// Interaction logic for UsbNowPlayingView.xaml
    /// </summary>
    public partial class UsbNowPlayingView : UserControl
    {
        public UsbNowPlayingView()
        {
            InitializeComponent();
        }

    }
}
