/*
 * Code-behind for a user control that only loads its XAML content.
 */
namespace WirelessAudio.Views.SourcesUserControls {
    using System.Windows.Controls;

    public partial class PlaylistsView: UserControl
    {
        public PlaylistsView()
        {
            InitializeComponent();
        }
    }
}
