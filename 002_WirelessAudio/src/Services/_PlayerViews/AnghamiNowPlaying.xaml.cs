/*
 * Opens an option image's own context menu on a left click, places it at that image and paints the
 * menu's first item opaque black.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace WirelessAudio.Services._PlayerViews
{
    /// <summary>
    /// Interaction logic for AnghamiNowPlaying.xaml
    /// </summary>
    public partial class AnghamiNowPlaying : UserControl
    {
        public AnghamiNowPlaying()
        {
            InitializeComponent();
        }
        private void option_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only left clicks open the menu here.
            if (e.ChangedButton != MouseButton.Left)
                return;
            Image image = sender as Image;

            ContextMenu mnu = image.ContextMenu;
            // Placement is set before opening so the menu appears relative to the clicked image.
            mnu.PlacementTarget = image;
            mnu.IsOpen = true;
            MenuItem mnuitem = (MenuItem)mnu.Items[0];
            mnuitem.Foreground = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
        }
    }
}
