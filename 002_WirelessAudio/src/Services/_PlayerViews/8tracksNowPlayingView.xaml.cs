/*
 * Code-behind for a now-playing control whose option image opens its context menu on a left click.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace WirelessAudio.Services._PlayerViews
{
	/// <summary>
	/// Interaction logic for _8TracksNowPlayingView.xaml
	/// </summary>
	public partial class _8tracksNowPlayingView : UserControl
	{
		public _8tracksNowPlayingView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The sender must be an Image with a context menu whose first item is a MenuItem. That
		/// item's text is set to opaque black each time the menu opens.
		/// </summary>
		private void option_MouseDown(object sender, MouseButtonEventArgs e)
		{
			if (e.ChangedButton == MouseButton.Left)
			{
				var image = sender as Image;
				var contextMenuToday = image.ContextMenu;
				contextMenuToday.PlacementTarget = image;
				contextMenuToday.IsOpen = true;
				var mi = (MenuItem)contextMenuToday.Items[0];
				mi.Foreground = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
			}
		}


	}
}
