/*
 * Loads a now-playing view whose two option icons each open their own context menu on a left
 * click, with the first item's text set to black. The sound indicator's storyboards start when the
 * view loads. The Group and Surround labels pass the current speaker to SpeakerListViewModel.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using WirelessAudio.ViewModels;


namespace WirelessAudio.Services._PlayerViews
{
    /// <summary>
    /// Interaction logic for QobuzNowPlaying.xaml
    /// </summary>
    public partial class QobuzNowPlaying : UserControl
    {
        public QobuzNowPlaying()
        {
            this.InitializeComponent();
        }

        private void option_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                var iconButton = sender as System.Windows.Controls.Image;
                var contextMenu = iconButton.ContextMenu;
                contextMenu.PlacementTarget = iconButton;
                contextMenu.IsOpen = true;
                // Index 0 is the single MenuItem each menu holds in the markup.
                var contextMenuBackground =
                    (MenuItem)contextMenu.Items.GetItemAt(0);
                contextMenuBackground.Foreground = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
            }
        }

        private void SurroundCommand(object sender, MouseButtonEventArgs e)
        {
            SpeakerListViewModel vMmodel = SpeakerListViewModel.getInstance();
            vMmodel.ExecuteSetSurroundCommandCommand(vMmodel.CurrentSpeaker);
        }

        private void GroupCommand(object sender, MouseButtonEventArgs e)
        {
            SpeakerListViewModel vMmodel = SpeakerListViewModel.getInstance();
            vMmodel.ExecuteShowGroupViewCommand(vMmodel.CurrentSpeaker);
        }
    }
}
