/*
 * Loads a view whose two sound indicators start their storyboards from the markup on load, needing
 * no code.
 */
using System.Windows.Controls;


namespace WirelessAudio.Services._PlayerViews
{
    /// <summary>
    /// Interaction logic for RdioNowPlaying.xaml
    /// </summary>
    public partial class RdioNowPlaying : UserControl
    {
        public RdioNowPlaying()
        {
            this.InitializeComponent();
        }
    }
}
