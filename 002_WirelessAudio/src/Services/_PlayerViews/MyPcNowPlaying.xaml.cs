/*
 * Code-behind for a now-playing control that loads its XAML layout and makes a left click on an
 * option image open that image's context menu.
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
    /// Interaction logic for MyPcNowPlaying.xaml
    /// </summary>
    public partial class MyPcNowPlaying : UserControl
    {
        public MyPcNowPlaying()
        {
            this.InitializeComponent();
        }

        private void option_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                // The sender must be an Image with a ContextMenu. PlacementTarget anchors the menu
                // to the clicked image before IsOpen shows it.
                System.Windows.Controls.Image item = sender as System.Windows.Controls.Image;
                ContextMenu Menu = item.ContextMenu;
                Menu.PlacementTarget = item;
                Menu.IsOpen = true;
            }
        }
    }
}
