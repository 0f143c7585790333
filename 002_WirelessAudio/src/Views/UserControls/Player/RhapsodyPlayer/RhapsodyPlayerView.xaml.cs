/*
 * Rhapsody player panel with the same handlers. A left click on an option image opens its context
 * menu, and two text items run the surround and group commands on
 * SpeakerListViewModel.getInstance() for CurrentSpeaker. The mouse wheel moves the volume slider.
 */
using System.Windows.Controls;
using System.Windows.Input;
using WirelessAudio.Devices;
using WirelessAudio.ViewModels;

namespace WirelessAudio.Views.UserControls.Player.RhapsodyPlayer
{
    /// <summary>
    /// RhapsodyPlayerView.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class RhapsodyPlayerView : UserControl
    {
        public RhapsodyPlayerView()
        {
            InitializeComponent();
        }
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


        /// <summary>
        /// Both commands act on the shared instance's CurrentSpeaker rather than on anything from
        /// this view's DataContext.
        /// </summary>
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
            // Delta is divided as an integer, so one standard notch of 120 moves the slider by 1
            // and smaller deltas move it by 0.
            slider.Value += e.Delta / 120;
        }


    }
}
