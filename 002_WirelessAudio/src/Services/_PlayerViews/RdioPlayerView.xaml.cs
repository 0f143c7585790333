/*
 * Loads a view holding just a playlist button; the markup carries all of it, with no handlers.
 */
using System.Windows.Controls;


namespace WirelessAudio.Services._PlayerViews
{
    /// <summary>
    /// Interaction logic for RdioPlayerView.xaml
    /// </summary>
    public partial class RdioPlayerView : UserControl
    {
        public RdioPlayerView()
        {
            this.InitializeComponent();
        }
    }
}
