/*
 * Code-behind for the BD now-playing control; the constructor only loads its XAML layout through
 * InitializeComponent.
 */
using System.Windows.Controls;
using System.Windows;
using WirelessAudio.PrimitivesMVVM;

namespace WirelessAudio.Services._PlayerViews.Sources
{
    /// <summary>
    /// Interaction logic for BDNowPlayingView.xaml
    /// </summary>
    public partial class BDNowPlayingView : UserControl
    {
        public BDNowPlayingView()
        {
            this.InitializeComponent();

        }
    }
}
