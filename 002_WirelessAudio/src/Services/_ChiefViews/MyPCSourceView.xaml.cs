/*
 * Hosts the tab strip of browsing categories and wires its drag, drop, column-resize and check-box
 * events to the view model behind it. A left-button drag on a tab starts a drag-drop that carries
 * the TabItem itself; the drop handler finds both tabs' data items in the view model's
 * ServiceItems, moves one to the other's index and selects it. Column headers refuse drag steps
 * that would shrink them below 34 pixels. Show_Click raises the play-list flag on both this view
 * and the current player, and CheckBox_Click sets a static flag shared by all menu items.
 */
#region Using Directives

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;


using WirelessAudio.Services.MyPC.ViewModels;
using WirelessAudio.Services._ChiefViewModels;

#endregion

namespace WirelessAudio.Services._ChiefViews {
    public partial class MyPcSourceView : UserControl {
        #region Fields (2)

        private bool _bshiftKey;
        private bool _isPlayListVisible = false;

        #endregion Fields

        #region Constructors (1)

        public MyPcSourceView() {
            InitializeComponent();

            this.Focus();
        }

        #endregion Constructors

        #region Public Methods (1)

        /// <summary>
        /// Walks up from the thumb to its nearest Grid ancestor, the header template's Grid, and
        /// marks the drag step handled when it would leave that Grid narrower than 34 pixels. For
        /// example, width 40 and change -10 gives 30, so the step is marked handled. If no Grid is
        /// found, the walk reaches null, GetType throws and the catch returns without marking
        /// anything.
        /// </summary>
        public void Header_DragDelta(object sender, DragDeltaEventArgs e) {
            var ss = sender as DependencyObject;
            try {
                do {
                    ss = VisualTreeHelper.GetParent(ss);
                }
                while (ss.GetType() != typeof(Grid));
                var header = ss as Grid;
                if (header != null && header.ActualWidth + e.HorizontalChange < 34) {
                    e.Handled = true;
                }
            }
            catch {
                return;
            }
        }

        private void TabItem_Drag(object sender, MouseEventArgs e) {
            var srcTabItem = GetTargetTabItem(e.OriginalSource);
            var trgTabItem = GetTargetTabItem(e.Source);

            if (srcTabItem == null) return;

            if (Mouse.PrimaryDevice.LeftButton == MouseButtonState.Pressed) {
                // The TabItem itself is the drag data, which is how TabItem_Drop gets it back by
                // type; this call returns only once the drag ends.
                DragDrop.DoDragDrop(srcTabItem, srcTabItem, DragDropEffects.All);
            }
        }

        #endregion Public Methods

        #region Private Methods (1)

        /// <summary>
        /// Returns the element itself or its nearest visual ancestor that is a TabItem, or null
        /// when the walk reaches the root without one.
        /// </summary>
        private System.Windows.Controls.TabItem GetTargetTabItem(object originalSource) {
            for (var dObj = originalSource as DependencyObject; dObj != null; dObj = VisualTreeHelper.GetParent(dObj)) {
                var tabItem = dObj as System.Windows.Controls.TabItem;
                if (tabItem != null) return tabItem;
            }

            return null;
        }

        private void TabItem_Drop(object sender, DragEventArgs e) {
            var dstTabItem = GetTargetTabItem(e.OriginalSource);
            if (dstTabItem != null) {
                var s = dstTabItem.Header;
                var srcTabItem = (System.Windows.Controls.TabItem)e.Data.GetData(typeof(System.Windows.Controls.TabItem));
                // Dropping a tab onto itself is ignored.
                if (srcTabItem != null && dstTabItem != srcTabItem) {
                    var s1 = srcTabItem.Header;

                    var sourceServiceItem = srcTabItem.DataContext as MyPcBaseMenuItem;
                    var dstServiceItem = dstTabItem.DataContext as MyPcBaseMenuItem;

                    var viewModel = TabControl.DataContext as MyPcSourceViewModel;
                    int sourceIndex = viewModel.ServiceItems.IndexOf(sourceServiceItem);
                    int dstIndex = viewModel.ServiceItems.IndexOf(dstServiceItem);

                    // Tabs are reordered through the bound collection, not the TabItems. With [A,
                    // B, C, D], dropping A on C moves index 0 to 2, giving [B, C, A, D], and index
                    // 2 is then selected, which is A.
                    viewModel.ServiceItems.Move(sourceIndex, dstIndex);
                    TabControl.SelectedIndex = dstIndex;
                }
            }
        }

        #endregion Private Methods

        public bool IsPlayListVisible {
            get { return _isPlayListVisible; }
            set { _isPlayListVisible = value; }
        }

        private void Show_Click(object sender, RoutedEventArgs e) {
            var locator = Application.Current.FindResource("SpeakerLocator") as Helpers.SpeakerLocator;
            var playerViewModel = locator.CurrentPlayer as Services._PlayerViewModels.MyPcPlayerViewModel;

            if (playerViewModel != null) {
                // This only ever sets the flag to true, and only when the current player is a
                // MyPcPlayerViewModel.
                this.IsPlayListVisible = playerViewModel.IsPlayListVisible = true;
            }
        }

        private void Row_PreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e) {
            // A button in the row takes the click, so the row is selected here, before its command runs.
            ((ListBoxItem)sender).IsSelected = true;
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e) {
            // The flag is static, so the first click on any check box in any menu item sets it for
            // all of them, and later clicks leave it true.
            if (MyPcBaseMenuItem.CheckClick == false) {
                MyPcBaseMenuItem.CheckClick = true;
            }
        }
    }
}
