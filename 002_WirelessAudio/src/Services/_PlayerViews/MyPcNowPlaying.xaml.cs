/*
 * Code-behind for a now-playing control that loads its XAML layout and makes a left click on an
 * option image open that image's context menu. The slider seeks once dragged, and the
 * Group and Surround labels pass the current speaker to SpeakerListViewModel.
 */
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows;
using System.Windows.Controls.Primitives;
using WirelessAudio.PrimitivesMVVM;
using System.Windows.Input;
using WirelessAudio.Services._PlayerViewModels;
using WirelessAudio.ViewModels;

namespace WirelessAudio.Services._PlayerViews
{
    /// <summary>
    /// Interaction logic for MyPcNowPlaying.xaml
    /// </summary>
    public partial class MyPcNowPlaying : UserControl
    {
        public MyPcNowPlaying()
        {
            this.InitializeComponent();
        }

        private void option_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                // The sender must be an Image with a ContextMenu. PlacementTarget anchors the menu
                // to the clicked image before IsOpen shows it.
                System.Windows.Controls.Image item = sender as System.Windows.Controls.Image;
                ContextMenu Menu = item.ContextMenu;
                Menu.PlacementTarget = item;
                Menu.IsOpen = true;
            }
        }

        // The seek command casts its parameter to int: the slider's position once the drag ends.
        private void trackSlider_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            (DataContext as MyPcPlayerViewModel).SetSearchTimeCommand.Execute((int)trackSlider.Value);
        }

        private void SurroundCommand(object sender, MouseButtonEventArgs e)
        {
            SpeakerListViewModel vMmodel = SpeakerListViewModel.getInstance();
            vMmodel.ExecuteSetSurroundCommandCommand(vMmodel.CurrentSpeaker);
        }

        private void GroupCommand(object sender, MouseButtonEventArgs e)
        {
            SpeakerListViewModel vMmodel = SpeakerListViewModel.getInstance();
            vMmodel.ExecuteShowGroupViewCommand(vMmodel.CurrentSpeaker);
        }
    }
}
