/*
 * Loads a now-playing view where both option icons share one handler that opens the clicked icon's
 * context menu on a left click. The sound indicator animates from the markup on load.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;


namespace WirelessAudio.Services._PlayerViews
{
    /// <summary>
    /// Interaction logic for SiriusXMNowPlaying.xaml
    /// </summary>
    public partial class SiriusXMNowPlaying : UserControl
    {
        public SiriusXMNowPlaying()
        {
            this.InitializeComponent();
        }

        private void option_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Other buttons are ignored, since a right click already opens the menu through WPF.
            if (e.ChangedButton == MouseButton.Left)
            {
                var iconButton = sender as System.Windows.Controls.Image;
                var contextMenu = iconButton.ContextMenu;
                contextMenu.PlacementTarget = iconButton;
                contextMenu.IsOpen = true;
                var contextMenuBackground =
                    (MenuItem)contextMenu.Items.GetItemAt(0);
                // ARGB 255,0,0,0 is opaque black.
                contextMenuBackground.Foreground = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
            }
        }
    }
}
