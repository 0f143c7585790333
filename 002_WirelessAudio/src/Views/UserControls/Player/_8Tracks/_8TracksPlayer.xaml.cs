/*
 * Handles the _8TracksPlayer control's XAML events the same way as the other player controls: left
 * clicks open option menus, surround and group requests go to the shared SpeakerListViewModel with
 * its current speaker, and the wheel nudges the slider.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WirelessAudio.ViewModels;
using WirelessAudio.Views.UserControls.Player._7digital;
using System.Drawing;
using System.Drawing.Imaging;

namespace WirelessAudio.Views.UserControls.Player._8Tracks
{
    /// <summary>
    /// Interaction logic for _8TracksPlayer.xaml
    /// </summary>
    public partial class _8TracksPlayer : System.Windows.Controls.UserControl
    {
        public _8TracksPlayer()
        {
            InitializeComponent();
          
        }

        private void Image_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// The left button alone opens the image's ContextMenu, and the menu is placed against the
        /// image that was clicked.
        /// </summary>
        private void option_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                var image = sender as System.Windows.Controls.Image;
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

        /// <summary>
        /// Reads CurrentSpeaker from the singleton at click time and hands it straight back to that
        /// same instance to open the group view.
        /// </summary>
        private void GroupCommand(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ViewModels.SpeakerListViewModel speakerListViewModel = ViewModels.SpeakerListViewModel.getInstance();

            speakerListViewModel.ExecuteShowGroupViewCommand(speakerListViewModel.CurrentSpeaker);
        }

        /// <summary>
        /// The wheel delta is divided by 120 in integer arithmetic: a delta of 120 adds 1, 360 adds
        /// 3, and -60 adds 0.
        /// </summary>
        private void Slider_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            slider.Value = slider.Value + (e.Delta / 120);

            
        }

    }
}
