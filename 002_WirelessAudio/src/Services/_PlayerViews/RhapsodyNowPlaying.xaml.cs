/*
 * Code-behind for a now-playing control that loads its XAML layout and opens an option image's
 * context menu on a left click, then recolours the menu's first entry.
 */
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows;
using System.Windows.Controls.Primitives;
using WirelessAudio.PrimitivesMVVM;
using System.Windows.Input;

namespace WirelessAudio.Services._PlayerViews
{
    /// <summary>
    /// Interaction logic for RhapsodyNowPlaying.xaml
    /// </summary>
    public partial class RhapsodyNowPlaying : UserControl
    {

        public RhapsodyNowPlaying()
        {
            this.InitializeComponent();
        }

        private void option_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {

                System.Windows.Controls.Image item = sender as System.Windows.Controls.Image;
                ContextMenu Menu = item.ContextMenu;
                Menu.PlacementTarget = item;
                Menu.IsOpen = true;
                // Items[0] must exist and be a MenuItem, or the cast throws. Its foreground is
                // then set to opaque black each time the menu opens.
                MenuItem menuItem = (MenuItem)Menu.Items[0];
                menuItem.Foreground = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));

            }
        }
    }
}
