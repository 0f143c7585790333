/*
 * Loads a now-playing view where a left click on either option icon opens that icon's context
 * menu, placed against it by hand. Its sound indicator animates from the markup on load.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;


namespace WirelessAudio.Services._PlayerViews
{
    /// <summary>
    /// Interaction logic for NapsterNowPlaying.xaml
    /// </summary>
    public partial class NapsterNowPlaying : UserControl
    {
        public NapsterNowPlaying()
        {
            this.InitializeComponent();
        }

        private void option_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                var iconButton = sender as System.Windows.Controls.Image;
                var contextMenu = iconButton.ContextMenu;
                // Opening through IsOpen skips the right-click service, so the clicked icon is set
                // as the placement target first.
                contextMenu.PlacementTarget = iconButton;
                contextMenu.IsOpen = true;
                var contextMenuBackground =
                    (MenuItem)contextMenu.Items.GetItemAt(0);
                contextMenuBackground.Foreground = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
            }
        }
    }
}
