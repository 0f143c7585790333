/*
 * Code-behind for the AUX now-playing control; the constructor only loads its XAML layout through
 * InitializeComponent.
 */
using System.Windows.Controls;
using System.Windows;
using WirelessAudio.PrimitivesMVVM;

namespace WirelessAudio.Services._PlayerViews.Sources
{
    /// <summary>
    /// Interaction logic for AUXNowPlayingView.xaml
    /// </summary>
    public partial class AUXNowPlayingView : UserControl
    {
        public AUXNowPlayingView()
        {
            this.InitializeComponent();

        }
    }
}
