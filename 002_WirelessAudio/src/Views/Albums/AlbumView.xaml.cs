/*
 * User control that only loads its XAML layout; all visuals and bindings live in markup.
 */
using System.Windows.Controls;

namespace WirelessAudio.Views.Albums
{
    /// <summary>
    /// Interaction logic for AlbumView.xaml
    /// </summary>
    public partial class AlbumView : UserControl
    {
        public AlbumView()
        {
            InitializeComponent();
        }
    }
}
