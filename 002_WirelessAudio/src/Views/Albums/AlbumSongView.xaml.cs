/*
 * User control whose code only loads its XAML layout; its behaviour comes from markup and
 * bindings.
 */
using System.Windows.Controls;


namespace WirelessAudio.Views.Albums
{
    /// <summary>
    /// Interaction logic for AlbumSongView.xaml
    /// </summary>
    public partial class AlbumSongView : UserControl
    {
        public AlbumSongView()
        {
            InitializeComponent();
        }
    }
}
