/*
 * Code-behind for the DIN now-playing control; the constructor only loads its XAML layout through
 * InitializeComponent.
 */
using System.Windows.Controls;
using System.Windows;
using WirelessAudio.PrimitivesMVVM;

namespace WirelessAudio.Services._PlayerViews.Sources
{
    /// <summary>
    /// Interaction logic for DINNowPlayingView.xaml
    /// </summary>
    public partial class DINNowPlayingView : UserControl
    {
        public DINNowPlayingView()
        {
            this.InitializeComponent();
        }
    }
}
