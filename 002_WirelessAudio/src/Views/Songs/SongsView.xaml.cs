/*
 * Hosts the song grid and loading image declared in the view's markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace WirelessAudio.Views.Songs
{
    /// <summary>
    /// Interaction logic for SongsView.xaml
    /// </summary>
    public partial class SongsView : UserControl
    {
        public SongsView()
        {
            InitializeComponent();
        }

     
    }
}
