/*
 * Code-behind for the playlist control; its constructor only loads the content defined in XAML and
 * adds no behavior.
 */
using System.Windows;
using System.Windows.Controls;
using WirelessAudio.Services.MyPC.Models;

namespace WirelessAudio.Services.MyPC.Controls
{
    /// <summary>
    /// Interaction logic for PlaylistControl.xaml
    /// </summary>
    public partial class PlaylistControl : UserControl
    {
        public PlaylistControl()
        {
            InitializeComponent();
        }

        
    }
}
