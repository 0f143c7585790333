/*
 * Code-behind for a player control that only loads its XAML.
 */
using System.Windows.Controls;

namespace WirelessAudio.Services._PlayerViews
{
	/// <summary>
	/// Interaction logic for _8TracksPlayerView.xaml
	/// </summary>
	public partial class _8tracksPlayerView : UserControl
	{
		public _8tracksPlayerView()
		{
			InitializeComponent();
		}
	}
}
