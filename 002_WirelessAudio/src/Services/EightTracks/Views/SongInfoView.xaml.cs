using System.Windows;

namespace WirelessAudio.Services.EightTracks.Views
{
	/// <summary>
	/// Interaction logic for SongInfoView.xaml
	/// </summary>
	public partial class SongInfoView : Window
	{
		public SongInfoView()
		{
			InitializeComponent();

			Owner = Application.Current.MainWindow;
		}
	}
}
