/*
 * Code-behind for the soundbar network standby settings control; it only loads the control's
 * markup.
 */
using System.Windows.Controls;

namespace WirelessAudio.Views.Settings.SoundbarNetworkStandbyView
{
    /// <summary>
    /// Interaction logic for SoundbarNetworkStandbyControl.xaml
    /// </summary>
    public partial class SoundbarNetworkStandbyControl : UserControl
    {
        public SoundbarNetworkStandbyControl()
        {
            InitializeComponent();
        }
    }
}
