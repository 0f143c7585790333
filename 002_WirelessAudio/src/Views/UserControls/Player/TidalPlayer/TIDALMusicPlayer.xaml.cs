/*
 * Code-behind for the TIDAL player control, which opens the clicked image's context menu on a left
 * click, sends surround and group clicks to the current speaker from
 * SpeakerListViewModel.getInstance, and steps the slider with the wheel.
 */
namespace WirelessAudio.Views.UserControls.Player.TidalPlayer
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    using WirelessAudio.ViewModels;

    public partial class TIDALMusicPlayer : UserControl
    {
        public TIDALMusicPlayer()
        {
            InitializeComponent();
        }

        private void option_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                var options = sender as Image;
                var cm = options.ContextMenu;
                cm.PlacementTarget = options;
                cm.IsOpen = true;
            }
        }

        private void SurroundCommand(object sender, MouseButtonEventArgs e)
        {
            // The view model is fetched on each click, so the speaker used is whichever is current
            // at that moment.
            var speakerListViewModel = SpeakerListViewModel.getInstance();
            speakerListViewModel.ExecuteSetSurroundCommandCommand(speakerListViewModel.CurrentSpeaker);
        }


        private void GroupCommand(object sender, MouseButtonEventArgs e)
        {
            var speakerListViewModel = SpeakerListViewModel.getInstance();
            speakerListViewModel.ExecuteShowGroupViewCommand(speakerListViewModel.CurrentSpeaker);
        }

        private void Slider_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Integer division by 120: a delta of 120 adds 1, -360 subtracts 3, and 60 adds 0.
            slider.Value += e.Delta / 120;
        }
    }
}
