/*
 * Code-behind for a user control whose markup holds only a grid with one named button; it just
 * loads that markup.
 */
using System.Windows.Controls;

namespace WirelessAudio.Services._PlayerViews
{
    /// <summary>
    /// Interaction logic for AmazonPlayerView.xaml
    /// </summary>
    public partial class AmazonPlayerView : UserControl
    {
        public AmazonPlayerView()
        {
            InitializeComponent();
        }
    }
}
