/*
 * Code-behind for the MilkMusic player panel. A left click on an option image opens that image's
 * context menu and paints the first menu item's text black. Surround and group requests go to the
 * singleton speaker list view model for its current speaker. Wheel movement over the slider
 * changes its value by one per standard notch.
 */
using System.Net.Sockets;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Security.Principal;

using WirelessAudio.ViewModels;
using WirelessAudio.Views;
using WirelessAudio.Models.Players;


namespace WirelessAudio.Views.UserControls.Player.MilkMusic
{
  /// <summary>
  /// MilkMusicPlayerView.xaml에 대한 상호 작용 논리
  /// </summary>
  public partial class MilkMusicPlayerView : UserControl
  {
    public MilkMusicPlayerView()
    {
      InitializeComponent();
    }


    private void playerMenuButton_Click(object sender, RoutedEventArgs e)
    {
    }

    private void option_MouseDown(object sender, MouseButtonEventArgs e)
    {
      if (e.ChangedButton == MouseButton.Left)
      {
        // Left-click path: WPF opens a ContextMenu on its own only on right click, so it is opened
        // here with the image as placement target.
        Image thisImage = sender as Image;
        System.Windows.Controls.ContextMenu contextMenu = thisImage.ContextMenu;
        contextMenu.PlacementTarget = thisImage;
        contextMenu.IsOpen = true;
        // The menu's first item is given an opaque black foreground each time the menu opens; the
        // cast requires item 0 to be a MenuItem.
        MenuItem menu = (MenuItem)contextMenu.Items[0];
        menu.Foreground = new SolidColorBrush(Color.FromArgb( 255, 0x00, 0x00, 0x00));
      }
    }


    private void ToggleBookMark(object sender, RoutedEventArgs e)
    {
      var menu = (MenuItem)e.OriginalSource;
    }


    private void SurroundCommand(object sender, MouseButtonEventArgs e)
    {
      // Reads CurrentSpeaker from the shared singleton at click time and hands it to the surround
      // command.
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
      // A delta of 120 (one standard notch) adds 1, and -240 subtracts 2. Smaller deltas truncate
      // to 0 under integer division.
      slider.Value += (e.Delta / 120);
    }
  }

}
