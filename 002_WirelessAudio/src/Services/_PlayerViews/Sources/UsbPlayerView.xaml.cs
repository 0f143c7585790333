/*
 * Code-behind for the USB player screen. A left click on an option image opens that image's
 * context menu. Two mouse handlers send the surround and grouping actions to the shared speaker
 * list view model, always for the speaker that model currently holds.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WirelessAudio.ViewModels;

namespace WirelessAudio.Services._PlayerViews.Sources
{
    /// <summary>
    /// Interaction logic for UsbPlayerView.xaml
    /// </summary>
    public partial class UsbPlayerView : UserControl
    {
        public UsbPlayerView()
        {
            InitializeComponent();
        }

        private void option_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only the left button is handled, so the menu opens on a plain click rather than only
            // on right click.
            if (e.ChangedButton == MouseButton.Left)
            {
                Image src = sender as Image;
                ContextMenu menu = src.ContextMenu;
                // Anchoring the menu to the clicked image keeps it next to that icon.
                menu.PlacementTarget = src;
                menu.IsOpen = true;
            }
        }

        private void SurroundCommand(object sender, MouseButtonEventArgs e)
        {
            // Both handlers act on CurrentSpeaker of the single shared view model, so that
            // property must already point at the speaker this screen shows.
            SpeakerListViewModel vw = SpeakerListViewModel.getInstance();
            vw.ExecuteSetSurroundCommandCommand(vw.CurrentSpeaker);
        }

        private void GroupCommand(object sender, MouseButtonEventArgs e)
        {
            SpeakerListViewModel vw = SpeakerListViewModel.getInstance();
            vw.ExecuteShowGroupViewCommand(vw.CurrentSpeaker);
        }
    }
}
