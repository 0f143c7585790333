/*
 * Code-behind for the HDMI now-playing control; the constructor only loads its XAML layout through
 * InitializeComponent.
 */
using System.Windows.Controls;
using System.Windows;
using WirelessAudio.PrimitivesMVVM;

namespace WirelessAudio.Services._PlayerViews.Sources
{
    /// <summary>
    /// Interaction logic for HDMINowPlayingView.xaml
    /// </summary>
    public partial class HDMINowPlayingView : UserControl
    {
        public HDMINowPlayingView()
        {
            this.InitializeComponent();

        }
    }
}
