namespace WirelessAudio.Views.UserControls.Player.NapsterPlayer {
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Markup;
    using WirelessAudio.ViewModels;

    /// <summary>
    /// Interaction logic for NapsterPlayerView.xaml
    /// </summary>
    public partial class NapsterPlayerView : UserControl {
        public NapsterPlayerView() {
            InitializeComponent();
        }

        private void option_MouseDown(object sender, MouseButtonEventArgs e) {
            if (e.ChangedButton == MouseButton.Left) {
                var image = sender as Image;
                var cm = image.ContextMenu;
                cm.PlacementTarget = image;
                cm.IsOpen = true;
            }
        }

        /// <summary>
        /// Called when [surround control mouse down].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        private void SurroundCommand(object sender, MouseButtonEventArgs e) {
            var vm = SpeakerListViewModel.getInstance();
            vm.ExecuteSetSurroundCommandCommand(vm.CurrentSpeaker);
        }

        /// <summary>
        /// Called when [group control mouse down].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        private void GroupCommand(object sender, MouseButtonEventArgs e) {
            var vm = SpeakerListViewModel.getInstance();
            vm.ExecuteShowGroupViewCommand(vm.CurrentSpeaker);
        }

        /// <summary>
        /// Handles the PreviewMouseWheel event of the Slider control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseWheelEventArgs" /> instance containing the event data.</param>
        private void Slider_PreviewMouseWheel(object sender, MouseWheelEventArgs e) {
            slider.Value = slider.Value + (e.Delta / 120);
        }
    }
}
