/*
 * A vertical picker that slides a canvas-positioned itemsGrid so the selected item lines up at a
 * fixed slot, RANGE rows from the top. The private SelectedValueIndex dependency property drives
 * everything. Its change callback clears the old item's IsSelected flag, sets the new one's,
 * updates SelectedItem and animates Canvas.Top. The mouse wheel steps the index by one. A press
 * captures the mouse and attaches a move handler so the grid follows the drag. A release snaps to
 * the nearest row, or to the clicked row when the mouse did not move. Loaded selects index 0 when
 * items exist.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using WirelessAudio.Controllers.Communicators;
using WirelessAudio.Helpers;
using WirelessAudio.PrimitivesMVVM;
using WirelessAudio.Services.MyPC;
using WirelessAudio.Services.MyPC.Models;

namespace WirelessAudio.Services.MyPC.Controls
{
    /// <summary>
    /// Interaction logic for WheelListBox.xaml
    /// </summary>
    public partial class WheelListBox : UserControl
    {
        /// <summary>
        /// Rows shown above the selection slot. Canvas.Top is -(index - RANGE) * pitch, so with a
        /// 30-unit pitch index 3 sits at Top 0 and index 0 at Top 90.
        /// </summary>
        const int RANGE = 3;

        /// <summary>
        /// Set only by Loaded, the wheel handler and the mouse-up handler. The default of -1 means
        /// nothing is selected.
        /// </summary>
        private static readonly DependencyProperty SelectedValueIndexProperty =
                    DependencyProperty.Register("SelectedValueIndex",
                                                typeof(int),
                                                typeof(WheelListBox),
                                                new PropertyMetadata(-1, OnSelectedIndexPropertyChanged));

        public static readonly DependencyProperty ItemsProperty =
            DependencyProperty.Register("Items",
                                        typeof(ObservableCollection<WheelListBoxItem>),
                                        typeof(WheelListBox),
                                        new PropertyMetadata(null));

        public static readonly DependencyProperty SelectedItemProperty =
                            DependencyProperty.Register("SelectedItem",
                                                        typeof(WheelListBoxItem),
                                                        typeof(WheelListBox),
                                                        new PropertyMetadata(null));

        public static readonly DependencyProperty AlignmentProperty =
                                    DependencyProperty.Register("Alignment",
                                                                typeof(HorizontalAlignment),
                                                                typeof(WheelListBox),
                                                               new PropertyMetadata(HorizontalAlignment.Left));
        #region Properties
        private int SelectedValueIndex
        {
            get
            {
                return (int)GetValue(SelectedValueIndexProperty);
            }
            set
            {
                SetValue(SelectedValueIndexProperty, value);
            }
        }

        public ObservableCollection<WheelListBoxItem> Items
        {
            get
            {
                return (ObservableCollection<WheelListBoxItem>)GetValue(ItemsProperty);
            }
            set
            {
                SetValue(ItemsProperty, value);
            }
        }

        public WheelListBoxItem SelectedItem
        {
            get
            {
                return (WheelListBoxItem)GetValue(SelectedItemProperty);
            }
            set
            {
                SetValue(SelectedItemProperty, value);
            }
        }

        public HorizontalAlignment Alignment
        {
            get
            {
                return (HorizontalAlignment)GetValue(AlignmentProperty);
            }
            set
            {
                SetValue(AlignmentProperty, value);
            }
        }
        #endregion

        #region Dependency/OnPropertyChanged events
        static void OnSelectedIndexPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            WheelListBox sender = source as WheelListBox;

            // With no items, nothing is flagged or animated.
            if (sender != null && sender.Items != null && sender.Items.Count > 0)
            {
                int newIdx = (int)e.NewValue;
                int oldIdx = (int)e.OldValue;

                // Out-of-range indexes, such as the -1 set during mouse-up, are skipped on both
                // sides.
                if (oldIdx >= 0 && oldIdx < sender.Items.Count)
                    sender.Items[oldIdx].IsSelected = false;

                if (newIdx >= 0 && newIdx < sender.Items.Count)
                {
                    sender.Items[newIdx].IsSelected =
                    true;

                    // SelectedItem is not cleared when the new index is -1, so it keeps the last
                    // item while the index passes through -1.
                    sender.SelectedItem = sender.Items[newIdx];
                }

                // The animations below assume rows 30 units tall.
                double itemPitch = 30;
                // For index 5 this gives -(5 - 3) * 30 = -60. For index 0 or -1 it gives 90.
                double dragOffset = sender.SelectedValueIndex > 0 ? -(sender.SelectedValueIndex - RANGE) * itemPitch : itemPitch * RANGE;

                // Animates from the grid's current Top into place. For example, moving from index 3
                // to 2 at rest runs Top from 0 to 30.
                if (oldIdx <= RANGE)  // animate for top 3 items
                {
                    DoubleAnimation animation = new DoubleAnimation();
                    animation.From = Canvas.GetTop(sender.itemsGrid);
                    animation.To = -(newIdx - RANGE) * itemPitch;
                    // Each snap animation lasts 100 ms.
                    animation.Duration = new Duration(new TimeSpan(0, 0, 0, 0, 100));
                    sender.itemsGrid.BeginAnimation(Canvas.TopProperty, animation);
                }
                else if (oldIdx >= sender.Items.Count - 1 - RANGE)  // animate for bottom 3 items
                {
                    DoubleAnimation animation = new DoubleAnimation();
                    animation.From = -(newIdx - 1 - RANGE) * itemPitch;
                    animation.To = -(newIdx - RANGE) * itemPitch;
                    animation.Duration = new Duration(new TimeSpan(0, 0, 0, 0, 100));
                    sender.itemsGrid.BeginAnimation(Canvas.TopProperty, animation);
                }
                else
                {
                    // Away from the ends, the grid animates from its current Top straight to the
                    // target offset.
                    DoubleAnimation animation = new DoubleAnimation();
                    animation.From = Canvas.GetTop(sender.itemsGrid);
                    animation.To = dragOffset;
                    animation.Duration = new Duration(new TimeSpan(0, 0, 0, 0, 100));
                    sender.itemsGrid.BeginAnimation(Canvas.TopProperty, animation);
                }
            }
        }
        #endregion

        #region Events

        public WheelListBox()
        {
            InitializeComponent();
            // Selection starts at the first item only when Items is already filled at load time.
            this.Loaded += (s, e) =>
            {
                if (Items != null && Items.Count > 0)
                    SelectedValueIndex = 0;
            };
        }

        /// <summary>
        /// Mouse position at the press, relative to mainGrid. It is compared at release to tell a
        /// click from a drag.
        /// </summary>
        Point dragPt = new Point(0, 0);
        /// <summary>
        /// Canvas.Top of itemsGrid at the press. The move handler adds the drag distance to it.
        /// </summary>
        double originalDragOffset;

        private void mainGrid_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Capturing makes the release reach mainGrid even if the pointer leaves the control.
            mainGrid.CaptureMouse();
            dragPt = Mouse.GetPosition(mainGrid);
            originalDragOffset = Canvas.GetTop(itemsGrid);

            // The move handler is attached only while the button is down and is removed again in
            // mouse-up.
            mainGrid.PreviewMouseMove += mainGrid_PreviewMouseMove;
        }

        private void mainGrid_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // A positive delta moves to the next index and a negative delta to the previous one. A
            // step past either end is ignored.
            int valueIndex = SelectedValueIndex + (e.Delta > 0 ? 1 : -1);

            if (Items != null && valueIndex >= 0 && valueIndex < Items.Count)
                SelectedValueIndex = valueIndex;
        }

        private void mainGrid_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {

            // Resetting to -1 first makes the final assignment always a change, so the callback
            // runs and re-snaps the grid even when the drag ends on the same index.
            SelectedValueIndex = -1;

            // Distance scrolled, which is positive when the content has moved up.
            double dragOffset = -Canvas.GetTop(itemsGrid);
            Point ptFinal = Mouse.GetPosition(mainGrid);

            // if not dragged, calculate the clicked index
            if (ptFinal.Equals(dragPt))
                dragOffset += ptFinal.Y - mainGrid.ActualHeight / 2;

            if (Items != null && Items.Count > 0)
            {
                // Row height comes from the laid-out grid; for example, 300 / 10 items = 30.
                double pitch = (itemsGrid.ActualHeight / Items.Count);
                // calculate the position after releasing mouse
                double ptTop = dragOffset / pitch + RANGE;

                int idx = (int)Math.Round(ptTop);

                // Clamps to 0 through Count - 1, so overscrolling selects the first or last item.
                SelectedValueIndex = Math.Min(Math.Max(0, idx), Items.Count - 1);
            }

            mainGrid.ReleaseMouseCapture();

            mainGrid.PreviewMouseMove -= mainGrid_PreviewMouseMove;
        }

        private void mainGrid_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                double dragDelta = Mouse.GetPosition(mainGrid).Y - dragPt.Y;

                // Clearing the animation releases its hold on Canvas.Top; without that, the held
                // animated value would hide the SetTop below.
                itemsGrid.BeginAnimation(Canvas.TopProperty, null);
                Canvas.SetTop(itemsGrid, originalDragOffset + dragDelta);
            }
        }
        #endregion
    }
}
