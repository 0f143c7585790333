/*
 * Code-behind for a user control that only loads the content defined in its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace WirelessAudio.Views.UserControls
{
    /// <summary>
    /// Interaction logic for NetworkSpeakerContainser.xaml
    /// </summary>
    public partial class NetworkSpeakerContainser : UserControl
    {
        public NetworkSpeakerContainser()
        {
            InitializeComponent();
        }
    }
}
