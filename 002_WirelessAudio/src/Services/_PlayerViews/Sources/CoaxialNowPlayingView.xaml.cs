/*
 * Code-behind for the coaxial now-playing control; the constructor only loads its XAML layout
 * through InitializeComponent.
 */
using System.Windows.Controls;
using System.Windows;
using WirelessAudio.PrimitivesMVVM;

namespace WirelessAudio.Services._PlayerViews.Sources
{
    /// <summary>
    /// Interaction logic for CoaxialNowPlayingView.xaml
    /// </summary>
    public partial class CoaxialNowPlayingView : UserControl
    {
        public CoaxialNowPlayingView()
        {
            this.InitializeComponent();

        }
    }
}
