/*
 * Player view code-behind with a left-click handler that opens the clicked image's context menu,
 * and two handlers that route surround and group actions through the speaker list view model for
 * its current speaker.
 */
#region Using Directives

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Input;
using WirelessAudio.ViewModels;


#endregion

namespace WirelessAudio.Services._PlayerViews.Sources
{
    /// <summary>
    /// Interaction logic for TvSoundConnectPlayerView.xaml
    /// </summary>
    public partial class TvSoundConnectPlayerView : UserControl
    {
        public TvSoundConnectPlayerView()
        {
            InitializeComponent();
        }

        private void option_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only the left button takes this path, because WPF already opens the context menu on
            // a right click without any code.
            if (e.ChangedButton == MouseButton.Left)
            {
                Image ulOption = sender as Image;
                ContextMenu cm = ulOption.ContextMenu;
                cm.PlacementTarget = ulOption;
                cm.IsOpen = true;
            }
        }

        private void SurroundCommand(object sender, MouseButtonEventArgs e)
        {
            SpeakerListViewModel viewModel = SpeakerListViewModel.getInstance();
            var speaker = viewModel.CurrentSpeaker;
            viewModel.ExecuteSetSurroundCommandCommand(speaker);
        }
        private void GroupCommand(object sender, MouseButtonEventArgs e)
        {
            // Each click reads the view model and its current speaker anew, so nothing is cached
            // between clicks.
            SpeakerListViewModel viewModel = SpeakerListViewModel.getInstance();
            var speaker = viewModel.CurrentSpeaker;
            viewModel.ExecuteShowGroupViewCommand(speaker);
        }
    }
}
