/*
 * Code-behind for a now-playing control whose only handler opens the clicked image's context menu
 * on a left click.
 */
namespace WirelessAudio.Views.UserControls.Player.TuneInPlayer {
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public partial class TuneInNowPlaying : UserControl
    {
        public TuneInNowPlaying()
        {
            InitializeComponent();
        }

        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                var options = sender as Image;
                var cm = options.ContextMenu;
                // PlacementTarget is set before IsOpen so the menu opens against the image.
                cm.PlacementTarget = options;
                cm.IsOpen = true;
            }
        }
    }
}
