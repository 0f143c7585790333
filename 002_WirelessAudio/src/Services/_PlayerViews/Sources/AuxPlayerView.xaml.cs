/*
 * Code-behind for the aux player view: a left click on an option image pops up that image's
 * context menu, and the surround and group clicks go to the shared speaker list view model.
 */
using System.Windows.Controls;
using System.Windows.Input;
using WirelessAudio.ViewModels;

namespace WirelessAudio.Services._PlayerViews.Sources
{
    /// <summary>
    ///     Interaction logic for AuxPlayerView.xaml
    /// </summary>
    public partial class AuxPlayerView : UserControl
    {
        public AuxPlayerView()
        {
            InitializeComponent();
        }

        private void option_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only left clicks open the menu here; other buttons fall through to the default
            // handling.
            if (e.ChangedButton == MouseButton.Left)
            {
                var img = sender as Image;
                var cm = img.ContextMenu;
                // Anchors the menu to the clicked image before opening it.
                cm.PlacementTarget = img;
                cm.IsOpen = true;
            }
        }

        private void SurroundCommand(object sender, MouseButtonEventArgs e)
        {
            // Acts on whichever speaker is CurrentSpeaker at the moment of the click.
            SpeakerListViewModel sm = SpeakerListViewModel.getInstance();
            sm.ExecuteSetSurroundCommandCommand(sm.CurrentSpeaker);
        }

        private void GroupCommand(object sender, MouseButtonEventArgs e)
        {
            SpeakerListViewModel sm = SpeakerListViewModel.getInstance();
            sm.ExecuteShowGroupViewCommand(sm.CurrentSpeaker);
        }
    }
}
