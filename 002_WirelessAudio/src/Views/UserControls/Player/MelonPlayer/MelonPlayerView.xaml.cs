/*
 * Code-behind for the Melon player panel, with the same event handling as the other player views.
 * Left-clicking an option image opens its context menu. The surround and group actions go to the
 * singleton speaker list view model for its current speaker, and the mouse wheel steps the volume
 * slider by whole notches.
 */
using System.Net.Sockets;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Security.Principal;

using WirelessAudio.ViewModels;
using WirelessAudio.Views;
using WirelessAudio.Models.Players;



namespace WirelessAudio.Views.UserControls.Player.MelonPlayer
{
  /// <summary>
  /// MelonPlayerView.xaml에 대한 상호 작용 논리
  /// </summary>
  public partial class MelonPlayerView : UserControl
  {
    public MelonPlayerView()
    {
      InitializeComponent();
    }

    private void option_MouseDown(object sender, MouseButtonEventArgs e)
    {
      if (e.ChangedButton == MouseButton.Left)
      {
        // Only left clicks get here; the image is set as placement target before the menu is
        // shown, since right clicks open it without this code.
        Image thisImage = sender as Image;
        System.Windows.Controls.ContextMenu contextMenu = thisImage.ContextMenu;
        contextMenu.PlacementTarget = thisImage;
        contextMenu.IsOpen = true;
      }
    }

    

    private void SurroundCommand(object sender, MouseButtonEventArgs e)
    {
      // The singleton view model is shared across player views, so this targets the speaker
      // currently selected there, not one tied to this panel.
      SpeakerListViewModel vBaseVM = SpeakerListViewModel.getInstance();
      vBaseVM.ExecuteSetSurroundCommandCommand(vBaseVM.CurrentSpeaker);
    }

    private void GroupCommand(object sender, MouseButtonEventArgs e)
    {
      SpeakerListViewModel vBaseVM = SpeakerListViewModel.getInstance();
      vBaseVM.ExecuteShowGroupViewCommand(vBaseVM.CurrentSpeaker);
    }


    private void Slider_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
      // Delta is an int, so 120 per notch gives a step of exactly 1, -120 gives -1, and anything
      // under 120 in size rounds toward zero.
      slider.Value += (e.Delta / 120);
    }
  }
}
