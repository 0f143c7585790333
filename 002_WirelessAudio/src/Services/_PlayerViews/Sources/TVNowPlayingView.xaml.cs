/*
 * Code-behind for the TV now-playing screen; its constructor only loads the layout declared in the
 * matching markup.
 */
using System.Windows.Controls;

namespace WirelessAudio.Services._PlayerViews.Sources
{
    /// <summary>
    /// Interaction logic for TVNowPlayingView.xaml
    /// </summary>
    public partial class TVNowPlayingView : UserControl
    {
        public TVNowPlayingView()
        {
            InitializeComponent();
        }

       
    }
}
