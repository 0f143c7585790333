/*
 * Code-behind for a now-playing control that opens an option image's context menu on a left click.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace WirelessAudio.Services._PlayerViews
{
	/// <summary>
	/// Interaction logic for BugsNowPlayingView.xaml
	/// </summary>
	public partial class BugsNowPlayingView : UserControl
	{
		public BugsNowPlayingView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The sender must be an Image with a ContextMenu, and the menu is placed against that
		/// image.
		/// </summary>
		private void option_MouseDown(object sender, MouseButtonEventArgs e)
		{
			if (e.ChangedButton == MouseButton.Left)
			{
				var image = sender as Image;
				var contextMenuToday = image.ContextMenu;
				contextMenuToday.PlacementTarget = image;
				contextMenuToday.IsOpen = true;
			}
		}
	}
}
