/*
 * Handles the playlist queue list: a user reorders songs by selecting one and releasing the mouse
 * on another. A single-item selection change records the source index and item once, then sets a
 * lock. The next left-button release on a single selected item records the destination and clears
 * the lock. If the two positions differ, the local song list is reordered and the same move is
 * sent to the speaker. Mouse-wheel scrolling is handled manually.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using WirelessAudio.Logging;
using WirelessAudio.Services.MyPC.Models;
using WirelessAudio.Services.MyPC.ViewModels;
using WirelessAudio.Services._ServiceBase.Controls;
using WirelessAudio.Controllers.Communicators.UicCpm;
using WirelessAudio.Controllers.Communicators;

namespace WirelessAudio.Services.MyPC.Views
{
    /// <summary>
    /// Interaction logic for MyPcPlaylistsView.xaml
    /// </summary>
    public partial class MyPcPlaylistsView : UserControl
    {
        /// <summary>
        /// Positions of the item being moved and of its target; -1 until a selection sets them.
        /// </summary>
        int srcIndex = -1, desIndex = -1;
        MyPcBaseMusicListItem srcItem, desItem;
        /// <summary>
        /// True from the first recorded source until the mouse-up that ends the move; while set,
        /// further selection changes leave the source untouched.
        /// </summary>
        private bool _lockDown;

        public MyPcPlaylistsView()
        {
            InitializeComponent();
        }

        private void OnPlaylistsBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var control = sender as ListBox;
            if (control != null && control.SelectedItem != null && control.SelectedItems.Count == 1)
            {
                control.ScrollIntoView(control.SelectedItem);

                if (!_lockDown)
                {
                    srcIndex = control.SelectedIndex;
                    srcItem = control.SelectedItem as MyPcBaseMusicListItem;
                    _lockDown = true;
                }
            }
        }

        private void Hide_Click(object sender, RoutedEventArgs e)
        {

        }

        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer sv = (ScrollViewer)sender;
            // A wheel turned toward the user gives a negative Delta, so the offset grows; e.g.
            // Delta -120 at offset 40 gives 160. Setting Handled stops the default scroll from
            // also applying.
            sv.ScrollToVerticalOffset(sv.VerticalOffset - e.Delta);
            e.Handled = true;
        }

        private void queueList_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ListBox control = sender as ListBox;
            if (_lockDown && control != null && control.SelectedItem != null && control.SelectedItems.Count == 1)
            {
                Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
                _lockDown = false;
                desIndex = control.SelectedIndex;
                desItem = (MyPcBaseMusicListItem)control.SelectedItem;

                Logger.GetLogger.Debug("[------- queueList_PreviewMouseLeftButtonUp : Des index] [" + desIndex + "]");

                // Equal indices mean the item was released where it started, so nothing is moved
                // or sent.
                if (desIndex != srcIndex)
                {
                    // Removing first and then inserting at desIndex puts the item at the
                    // destination in the shortened list; e.g. src 1, des 3 on [A,B,C,D] gives
                    // [A,C,D,B].
                    MyPcPlaylists.Instance.QueuePlaylist.SongList.RemoveAt(srcIndex);
                    MyPcPlaylists.Instance.QueuePlaylist.SongList.Insert(desIndex, srcItem);
                    // The speaker gets the same source and destination plus the queue's sequence
                    // count; int.Parse throws if that string is not numeric.
                    MyPcPlaylists.Instance.SendSongsMoveRequest(RequestsFactoryDms.SetMoveSongsInMultiQ(srcIndex, desIndex, int.Parse(MyPcPlaylists.Instance.QueuePlaylist.SesquenceCount)), ActionPriority.Normal, false);
                }
            }
        }

       
    }
}
