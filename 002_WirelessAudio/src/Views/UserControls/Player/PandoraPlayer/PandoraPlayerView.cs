namespace WirelessAudio.Views.UserControls.Player.PandoraPlayer {
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;
    using WirelessAudio.ViewModels;

    /// <summary>
    /// Interaction logic for PandoraPlayerView.xaml
    /// </summary>
    public partial class PandoraPlayerView : UserControl {
        public PandoraPlayerView() {
            InitializeComponent();
        }

        /// <summary>
        /// Called when [menu button click].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void playerMenuButton_Click(object sender, RoutedEventArgs e) {
        }

        private void option_MouseDown(object sender, MouseButtonEventArgs e) {
            if (e.ChangedButton == MouseButton.Left) {
                var image = sender as Image;
                var cm = image.ContextMenu;
                cm.PlacementTarget = image;
                cm.IsOpen = true;
                var mi = (MenuItem)cm.Items[0];
                mi.Foreground =
                    new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
            }
        }

        private void ToggleBookMark(object sender, RoutedEventArgs e) {
            var mi = (MenuItem)e.OriginalSource;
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
