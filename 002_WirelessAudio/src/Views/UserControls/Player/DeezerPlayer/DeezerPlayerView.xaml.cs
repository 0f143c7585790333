/*
 * Wires the panel's mouse events to actions: a left click on the option image opens its volume
 * context menu at the image, the Group and Surround labels pass SpeakerListViewModel's current
 * speaker to its matching command, and the wheel moves the volume slider.
 */
using System.Windows.Controls;
using System.Windows.Input;
using WirelessAudio.ViewModels;

namespace WirelessAudio.Views.UserControls.Player.DeezerPlayer
{
    public partial class DeezerPlayerView : UserControl
    {
        public DeezerPlayerView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// will open menu(volume) when Image was pressed
        /// open the Menu in the Place where the Image is located
        /// </summary>
        /// <param name="sender">image</param>
        /// <param name="e">mouse button arg</param>
        private void option_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                var menu = sender as Image;
                var contextMenu = menu.ContextMenu;
                // Setting PlacementTarget before IsOpen makes the popup open positioned relative
                // to the clicked image.
                contextMenu.PlacementTarget = menu;
                contextMenu.IsOpen          = true;
            }
        }
        /// <summary>
        /// execute when user use the surround feature 
        /// create vm síngeton, send current speaker to vm
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SurroundCommand(object sender, MouseButtonEventArgs e)
        {
            // The command acts on whichever CurrentSpeaker the view model from getInstance holds
            // at click time.
            SpeakerListViewModel vMmodel = SpeakerListViewModel.getInstance();
            vMmodel.ExecuteSetSurroundCommandCommand(vMmodel.CurrentSpeaker);
        }
        private void GroupCommand(object sender, MouseButtonEventArgs e)
        {
            SpeakerListViewModel vMmodel = SpeakerListViewModel.getInstance();
            vMmodel.ExecuteShowGroupViewCommand(vMmodel.CurrentSpeaker);
        }
        /// <summary>
        /// check for mouse wheeling (up or down)
        /// </summary>
        /// <param name="sender">slider</param>
        /// <param name="e">mouse wheel args</param>
        private void Slider_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Delta comes in multiples of 120 per wheel notch, and integer division turns it into
            // steps: one notch up (120) adds 1, two notches down (-240) subtract 2, and a fine
            // delta of 60 adds 0.
            slider.Value += (e.Delta / 120);
        }
    }
}
