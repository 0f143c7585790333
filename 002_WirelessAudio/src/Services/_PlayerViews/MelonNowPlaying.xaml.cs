/*
 * Loads a now-playing view whose two option icons share one handler, so a left click opens the
 * clicked icon's own context menu. The sound indicator's storyboards start from the markup when
 * the view loads.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;


namespace WirelessAudio.Services._PlayerViews
{
    /// <summary>
    /// Interaction logic for MelonNowPlaying.xaml
    /// </summary>
    public partial class MelonNowPlaying : UserControl
    {
        public MelonNowPlaying()
        {
            this.InitializeComponent();
        }

        private void option_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Right clicks still open the menu through WPF's built-in handling.
            if (e.ChangedButton == MouseButton.Left)
            {
                var iconButton = sender as System.Windows.Controls.Image;
                var contextMenu = iconButton.ContextMenu;
                contextMenu.PlacementTarget = iconButton;
                contextMenu.IsOpen = true;
                var contextMenuBackground =
                    (MenuItem)contextMenu.Items.GetItemAt(0);
                // Alpha 255 with zero red, green and blue gives opaque black text.
                contextMenuBackground.Foreground = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
            }
        }
    }
}
