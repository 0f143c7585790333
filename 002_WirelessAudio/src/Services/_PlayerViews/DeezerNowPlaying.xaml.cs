/*
 * Code-behind for a now-playing control that loads its XAML layout and opens an image's context
 * menu on a left click, so the options menu appears without a right click.
 */
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows;
using System.Windows.Controls.Primitives;
using WirelessAudio.PrimitivesMVVM;
using System.Windows.Input;

namespace WirelessAudio.Services._PlayerViews
{
    /// <summary>
    /// Interaction logic for DeezerNowPlaying.xaml
    /// </summary>
    public partial class DeezerNowPlaying : UserControl
    {
        public DeezerNowPlaying()
        {
            this.InitializeComponent();
        }

        private void option_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                            // Expects to be attached only to Image elements that carry a
                            // ContextMenu. The menu is anchored to the clicked image through
                            // PlacementTarget before IsOpen shows it.
                            System.Windows.Controls.Image item = sender as System.Windows.Controls.Image;
                            ContextMenu Menu = item.ContextMenu;
                            Menu.PlacementTarget = item;
                            Menu.IsOpen = true;

            }
        }
    }
}
