/*
 * Code-behind for the TVSoundConnect now-playing screen; its constructor only loads the layout
 * declared in the matching markup.
 */
using System.Windows.Controls;

namespace WirelessAudio.Services._PlayerViews.Sources
{
    /// <summary>
    /// Interaction logic for TVSoundConnectNowPlayingView.xaml
    /// </summary>
    public partial class TVSoundConnectNowPlayingView : UserControl
    {
        public TVSoundConnectNowPlayingView()
        {
            InitializeComponent();
        }

       
    }
}
