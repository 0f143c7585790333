/*
 * Code-behind for a player control whose constructor only loads its XAML layout through
 * InitializeComponent.
 */
using System.Windows.Controls;
using System.Windows;
using WirelessAudio.PrimitivesMVVM;

namespace WirelessAudio.Services._PlayerViews
{
    /// <summary>
    /// Interaction logic for DeezerPlayerView.xaml
    /// </summary>
    public partial class DeezerPlayerView : UserControl
    {
        public DeezerPlayerView()
        {
            this.InitializeComponent();
            
        }
    }
}
