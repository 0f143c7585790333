/*
 * Handles the UnKnownPlayer control's XAML events: a left click opens the option menus, the
 * surround and group actions go to the shared SpeakerListViewModel for its current speaker, and
 * mouse-wheel turns change the slider in whole steps.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WirelessAudio.Views.UserControls.Player.UnKnownPlayer
{
    /// <summary>
    /// Interaction logic for UnKnownPlayer.xaml
    /// </summary>
    public partial class UnKnownPlayer : System.Windows.Controls.UserControl
    {
        public UnKnownPlayer()
        {
            InitializeComponent();
           
        }

        /// <summary>
        /// Only the left button opens the image's own ContextMenu, and setting PlacementTarget to
        /// the clicked image anchors the menu there.
        /// </summary>
        private void option_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                var image = sender as Image;
                var menu = image.ContextMenu;
                menu.PlacementTarget = image;
                menu.IsOpen = true;
            }
        }

        private void SurroundCommand(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ViewModels.SpeakerListViewModel speakerListViewModel = ViewModels.SpeakerListViewModel.getInstance();

            speakerListViewModel.ExecuteSetSurroundCommandCommand(speakerListViewModel.CurrentSpeaker);
        }

        private void GroupCommand(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ViewModels.SpeakerListViewModel speakerListViewModel = ViewModels.SpeakerListViewModel.getInstance();

            speakerListViewModel.ExecuteShowGroupViewCommand(speakerListViewModel.CurrentSpeaker);
        }

        /// <summary>
        /// e.Delta is divided as an integer, so one standard notch (120) adds 1, -240 subtracts 2,
        /// and a partial delta such as 60 adds 0.
        /// </summary>
        private void Slider_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            slider.Value = slider.Value + (e.Delta / 120);

            
        }

    }
}
