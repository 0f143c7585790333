/*
 * Loads a now-playing view with a single option icon; a left click opens its context menu and
 * turns the first item's text opaque black. That first item is the one whose Click goes to
 * ToggleBookMark. The sound indicator animates from the markup on load.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;


namespace WirelessAudio.Services._PlayerViews
{
    /// <summary>
    /// Interaction logic for PandoraNowPlaying.xaml
    /// </summary>
    public partial class PandoraNowPlaying : UserControl
    {
        public PandoraNowPlaying()
        {
            this.InitializeComponent();
        }

        private void option_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                // The markup wires this handler only to an Image.
                var iconButton = sender as Image;
                var contextMenu = iconButton.ContextMenu;
                contextMenu.PlacementTarget = iconButton;
                contextMenu.IsOpen = true;
                var contextMenuBackground =
                    (MenuItem)contextMenu.Items.GetItemAt(0);
                contextMenuBackground.Foreground = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
            }
        }

        private void ToggleBookMark(object sender, RoutedEventArgs e)
        {
            var menuItem = (MenuItem)e.OriginalSource;
        }
    }
}
