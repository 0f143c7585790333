/*
 * Music-player panel whose handlers open an image's context menu and run the surround or group
 * command on the shared SpeakerListViewModel for its current speaker. A third handler steps the
 * volume slider with the mouse wheel.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WirelessAudio.ViewModels;

namespace WirelessAudio.Views.UserControls.Player.BugPlayer
{
    /// <summary>
    /// BugsMusicPlayer.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class BugsMusicPlayer : UserControl
    {
        public BugsMusicPlayer()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A left click opens the image's own ContextMenu anchored to the image, so the menu
        /// appears without a right click.
        /// </summary>
        private void option_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                Image img = sender as Image;
                System.Windows.Controls.ContextMenu menu = img.ContextMenu;
                menu.PlacementTarget = img;
                menu.IsOpen = true;
            }
        }



        private void SurroundCommand(object sender, MouseButtonEventArgs e)
        {
            SpeakerListViewModel speakerListViewModel = SpeakerListViewModel.getInstance();

            speakerListViewModel.ExecuteSetSurroundCommandCommand(speakerListViewModel.CurrentSpeaker);
        }

        private void GroupCommand(object sender, MouseButtonEventArgs e)
        {
            SpeakerListViewModel speakerListViewModel = SpeakerListViewModel.getInstance();

            speakerListViewModel.ExecuteShowGroupViewCommand(speakerListViewModel.CurrentSpeaker);
        }

        /// <summary>
        /// 볼륨컨트롤 마우스휠
        /// </summary>
        private void Slider_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Integer division turns each 120-unit wheel notch into one step: Delta 240 adds 2,
            // -120 subtracts 1, and a partial delta of 60 adds 0.
            slider.Value += e.Delta / 120;
        }


    }
}
