/*
 * Code-behind for a user control that only loads its XAML.
 */
using System.Windows.Controls;

namespace WirelessAudio.Services.MyPC.Controls
{
	public partial class ContextMenuItemMyPcPlaylist : UserControl
	{
		public ContextMenuItemMyPcPlaylist()
		{
			InitializeComponent();
		}
	}
}
