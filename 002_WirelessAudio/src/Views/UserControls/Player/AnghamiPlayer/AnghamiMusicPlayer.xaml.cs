/*
 * Player control code-behind: left clicks open image context menus, other clicks send surround or
 * group commands for the shared view model's current speaker, and the wheel steps a slider.
 */
using WirelessAudio.ViewModels;

namespace WirelessAudio.Views.UserControls.Player.AnghamiPlayer {
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for AnghamiMusicPlayer.xaml
    /// </summary>
    public partial class AnghamiMusicPlayer : UserControl {
        public AnghamiMusicPlayer() {
            InitializeComponent();
        }

        /// <summary>
        /// Only left clicks open the menu; setting the clicked image as placement target anchors
        /// the popup there.
        /// </summary>
        private void option_MouseDown(object sender, MouseButtonEventArgs e) {
            if (e.ChangedButton == MouseButton.Left) {
                var img = sender as Image;
                var contextMenu = img.ContextMenu;
                contextMenu.PlacementTarget = img;
                contextMenu.IsOpen = true;
            }
        }

        private void SurroundCommand(object sender, MouseButtonEventArgs e) {
            var viewModel = SpeakerListViewModel.getInstance();
            viewModel.ExecuteSetSurroundCommandCommand(viewModel.CurrentSpeaker);
        }

        private void GroupCommand(object sender, MouseButtonEventArgs e) {
            var viewModel = SpeakerListViewModel.getInstance();
            viewModel.ExecuteShowGroupViewCommand(viewModel.CurrentSpeaker);
        }

        private void Slider_PreviewMouseWheel(object sender, MouseWheelEventArgs e) {
            // Integer division makes each 120-unit notch move the slider by 1; a partial delta of
            // 60 adds 0.
            this.slider.Value += e.Delta / 120;
        }
    }
}
