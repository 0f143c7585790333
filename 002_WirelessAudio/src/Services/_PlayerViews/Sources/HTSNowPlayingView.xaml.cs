/*
 * Code-behind for the HTS now-playing control; the constructor only loads its XAML layout through
 * InitializeComponent.
 */
using System.Windows.Controls;
using System.Windows;
using WirelessAudio.PrimitivesMVVM;

namespace WirelessAudio.Services._PlayerViews.Sources
{
    /// <summary>
    /// Interaction logic for HTSNowPlayingView.xaml
    /// </summary>
    public partial class HTSNowPlayingView : UserControl
    {
        public HTSNowPlayingView()
        {
            this.InitializeComponent();
        }
    }
}
