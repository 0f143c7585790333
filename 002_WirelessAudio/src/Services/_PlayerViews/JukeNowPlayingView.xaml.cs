/*
 * Code-behind for a now-playing control that only loads its XAML.
 */
using System.Windows.Controls;

namespace WirelessAudio.Services._PlayerViews
{
	/// <summary>
	/// Interaction logic for JukeNowPlaying.xaml
	/// </summary>
	public partial class JukeNowPlaying : UserControl
	{
		public JukeNowPlaying()
		{
			InitializeComponent();
		}
	}
}
