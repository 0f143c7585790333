/*
 * Opens an image's context menu on a left click rather than the usual right click, placed against
 * the clicked image; both option images share this handler.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace WirelessAudio.Services._PlayerViews {
    public partial class AmazonNowPlayingView : UserControl
    {
        public AmazonNowPlayingView()
        {
            InitializeComponent();
        }

        private void option_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Left)
                return;

            Image img = sender as Image;
            ContextMenu ctx = img.ContextMenu;
            ctx.PlacementTarget = img;
            ctx.IsOpen = true;
            // The first menu entry is cast to MenuItem and its text set to opaque black each time
            // the menu opens.
            MenuItem mi = (MenuItem)ctx.Items[0];
            mi.Foreground = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
        }
    }
}
