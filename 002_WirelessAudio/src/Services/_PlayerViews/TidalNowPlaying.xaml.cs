/*
 * Code-behind for a now-playing control whose single handler opens an image's context menu on a
 * left click and restyles the first entry of that menu.
 */
#region Using Directives

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Input;
using System.Windows.Media;
#endregion

namespace WirelessAudio.Services._PlayerViews
{
    /// <summary>
    /// Interaction logic for TidalNowPlaying.xaml
    /// </summary>
    public partial class TidalNowPlaying : UserControl
    {
        public TidalNowPlaying()
        {
            InitializeComponent();
        }

        private void option_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                Image ulOption = sender as Image;
                ContextMenu cm = ulOption.ContextMenu;
                cm.PlacementTarget = ulOption;
                cm.IsOpen = true;
                // After the menu opens, its first entry gets an opaque black foreground (alpha
                // 255, red, green and blue 0); the menu needs at least one item, and the first
                // must be a MenuItem for the cast to succeed.
                MenuItem item = (MenuItem)cm.Items.GetItemAt(0);
                item.Foreground = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
            }
        }
    }
}
