/*
 * Horizontal list view whose items can be dragged, with a semi-transparent image of the dragged
 * item following the pointer along X. A left press on an item records the start point and arms a
 * mouse-move handler. Once the pointer passes the system drag threshold, BeginDrag shows the
 * adorner and runs a blocking drag that carries the item's index under "ItemId", then tears
 * everything down when the drag returns. A drop and any left-button release both hand the sender,
 * the event args and this control to DropCommand through DropCommandParam. The most recently
 * constructed instance is exposed statically so the vertical list view can flag it through
 * DragDropHelper.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using MVVM.Behaviors.Helpers;
using WirelessAudio.Helpers;

namespace WirelessAudio.Views.UserControls.SpeakerSourcesDragAndDropListView
{
    public class SpeakerSourcesDragAndDropHorizontalListView : ListView
    {
        public static readonly DependencyProperty DropCommandProperty = DependencyProperty.Register(
            "DropCommand", typeof(ICommand), typeof(SpeakerSourcesDragAndDropHorizontalListView));

        public static readonly DependencyProperty DropCommandParamProperty = DependencyProperty.Register(
            "DropCommandParam", typeof(ParameterWrapper), typeof(SpeakerSourcesDragAndDropHorizontalListView));

        /// <summary>
        /// Set by each constructor call, so with several horizontal lists this is the last one
        /// created.
        /// </summary>
        private static SpeakerSourcesDragAndDropHorizontalListView _instance = null;

        public static SpeakerSourcesDragAndDropHorizontalListView Instance
        {
            get { return _instance; }
        }

        public SpeakerSourcesDragAndDropHorizontalListView()
        {
            DragEnter += ListViewDragEnter;
            PreviewMouseLeftButtonDown += ListViewMouseLeftButtonDown;
            PreviewMouseLeftButtonUp += ListViewPreviewMouseLeftButtonUp;
            Drop += ListViewDrop;
            MouseLeftButtonUp += SpeakerSourcesDragAndDropListView_MouseLeftButtonUp;
            _instance = this;
        }

        private void SpeakerSourcesDragAndDropListView_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            
        }

        /// <summary>
        /// Fires on every left-button release over the control, whether or not a drag happened, so
        /// DropCommand receives a wrapper around MouseButtonEventArgs here and around DragEventArgs
        /// on a drop. It also disarms the move handler that the press armed.
        /// </summary>
        private void ListViewPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _listView = sender as ListView;
            PreviewMouseMove -= ListViewPreviewMouseMove;
            DropCommandParam = new ParameterWrapper(sender, e, this);
            // DropCommand is executed without a null check, so it has to be bound.
            DropCommand.Execute(DropCommandParam);
        }

        private void ListViewDrop(object sender, DragEventArgs e)
        {
            _listView = sender as ListView;
            PreviewMouseMove -= ListViewPreviewMouseMove;
            DropCommandParam = new ParameterWrapper(sender, e, this);
            DropCommand.Execute(DropCommandParam);
            // Clears the speaker-target flag that a left press sets.
            DragDropHelper.SetIsDropTargetSpeaker(false);
        }

        private void ListViewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                // Both flags are set on every left press, before it is known whether an item was
                // hit.
                DragDropHelper.SetIsDropTargetSpeaker(true);
                DragDropHelper.SetIsDropTarget(SpeakerSourcesDragAndDropHorizontalListView.Instance, false);
                var listView = sender as ListView;
                if (listView != null)
                {
                    var point = e.GetPosition(listView);
                    // Hit-tests at the press point and climbs the visual tree up to the list view;
                    // the drag is armed only if a ListViewItem lies on that path, so a press on
                    // empty space never starts one.
                    var uiElement = listView.InputHitTest(point) as UIElement;

                    if (uiElement != null)
                    {
                        while (uiElement != listView)
                        {
                            var listViewItem = uiElement as ListViewItem;
                            if (listViewItem != null)
                            {
                                // Recorded relative to the window root, the same frame the move
                                // handler uses, so the difference there is a true pointer offset.
                                _startPoint = e.GetPosition(null);
                                PreviewMouseMove += ListViewPreviewMouseMove;
                                return;
                            }

                            uiElement = VisualTreeHelper.GetParent(uiElement) as UIElement;
                        }
                    }
                }
            }
        }

        private void ListViewPreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                var mousePos = e.GetPosition(null);
                var diff = mousePos - _startPoint;

                // Movement past the system minimum drag distance on either axis alone starts the
                // drag.
                if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    BeginDrag(e);
                }
            }
        }

        private Point _startPoint;
        private DragAdorner _adorner;
        private AdornerLayer _layer;
        private bool _dragIsOutOfScope;
        private ListView _listView;
        double _listViewWidth;
        Point position;

        private void BeginDrag(MouseEventArgs e)
        {
            // Resolved from the element under the pointer at move time, not from the element that
            // was pressed.
            _listView = FindAnchestor<ListView>((DependencyObject)e.OriginalSource);

            var listViewItem = FindAnchestor<ListViewItem>((DependencyObject)e.OriginalSource);
            if (listViewItem == null)
            {
                return;
            }
            // Item offset relative to this control: an item at screen (500, 200) with the control
            // at (320, 180) gives (180, 20). Only X is used, as the adorner's first left offset.
            position = listViewItem.PointToScreen(new Point(0d, 0d));

            Point PS = this.PointToScreen(new Point(0d, 0d));
            position.X = Math.Abs(position.X - PS.X);
            position.Y = position.Y - PS.Y;
            // Holds the dragged item's width despite the name; the drag-over offset math uses it.
            _listViewWidth = listViewItem.ActualWidth;
            var itemIndex = _listView.Items.IndexOf(listViewItem);

            InitialiseAdorner(listViewItem);

            _listView.PreviewDragOver += ListViewDragOver;
            _listView.DragLeave += ListViewDragLeave;
            _listView.DragEnter += ListViewDragEnter;

            var data = new DataObject("ItemId", itemIndex);
            // DoDragDrop blocks until the drop or cancel completes, so the three handlers attached
            // above live for exactly this drag and are removed right after it.
            DragDrop.DoDragDrop(_listView, data, DragDropEffects.Move);

            _listView.PreviewDragOver -= ListViewDragOver;
            _listView.DragLeave -= ListViewDragLeave;
            _listView.DragEnter -= ListViewDragEnter;

            // Cleanup, including disarming the move handler, happens only if the adorner layer can
            // still be found.
            if (_adorner != null)
            {
                var adornerLayer = AdornerLayer.GetAdornerLayer(listViewItem);
                if (adornerLayer != null)
                {
                    adornerLayer.Remove(_adorner);
                    _adorner = null;
                    PreviewMouseMove -= ListViewPreviewMouseMove;
                }
            }
        }

        private void ListViewDragEnter(object sender, DragEventArgs e)
        {
            // Refuses the drop when the data has no "ItemId" entry or when the event's source is
            // the list view itself rather than an element inside it.
            if (!e.Data.GetDataPresent("ItemId") || sender == e.Source)
            {
                e.Effects = DragDropEffects.None;
            }
        }

        private void InitialiseAdorner(ListViewItem listViewItem)
        {
            // The visual brush paints a live image of the item, drawn at 0.8 opacity in the
            // adorner layer.
            var brush = new VisualBrush(listViewItem);
            _adorner = new DragAdorner(listViewItem, listViewItem.RenderSize, brush);
            _adorner.Opacity = 0.8;
            _layer = AdornerLayer.GetAdornerLayer(listViewItem);

            _adorner.OffsetLeft = position.X;

            if (_layer != null)
            {
                _layer.Add(_adorner);
            }
        }

        private void ListViewQueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            if (_dragIsOutOfScope)
            {
                e.Action = DragAction.Cancel;
                e.Handled = true;
            }
        }

        private void ListViewDragLeave(object sender, DragEventArgs e)
        {
            // Counts as out of scope only when the pointer has left the list view's content
            // bounds, not when it merely moves between child elements.
            if (e.OriginalSource == _listView)
            {
                var p = e.GetPosition(_listView);
                Rect r = VisualTreeHelper.GetContentBounds(_listView);
                if (!r.Contains(p))
                {
                    _dragIsOutOfScope = true;
                    e.Handled = true;
                }
            }
        }

        private void ListViewDragOver(object sender, DragEventArgs args)
        {
            var listView = sender as ListView;
            if (listView == null)
            {
                return;
            }

            if (_adorner != null && listView != null)
            {
                // Example: pointer at X 300, selected index 0 and item width 150 give 300 - 150 =
                // 150. For items wider than 189 the product is halved, so width 200 gives 300 -
                // 200 / 2 = 200. With nothing selected the factor is 0 and the offset is the raw
                // pointer X.
                _adorner.OffsetLeft = args.GetPosition(_listView).X - (listView.SelectedIndex + 1) * _listViewWidth;
                if (_listViewWidth > 189)
                {
                    _adorner.OffsetLeft = args.GetPosition(_listView).X - (listView.SelectedIndex + 1) * _listViewWidth / 2;
                }
                // The adorner is pinned vertically, so it only slides along the row.
                _adorner.OffsetTop = 0;
            }
        }

        /// <summary>
        /// Walks visual parents upward from current, including current itself, and returns the
        /// first node of type T, or null at the root.
        /// </summary>
        private static T FindAnchestor<T>(DependencyObject current) where T : DependencyObject
        {
            do
            {
                if (current is T)
                {
                    return (T)current;
                }
                current = VisualTreeHelper.GetParent(current);
            }
            while (current != null);

            return null;
        }

        public ICommand DropCommand
        {
            get { return (ICommand)GetValue(DropCommandProperty); }
            set { SetValue(DropCommandProperty, value); }
        }

        public ParameterWrapper DropCommandParam
        {
            get { return (ParameterWrapper)GetValue(DropCommandParamProperty); }
            set { SetValue(DropCommandParamProperty, value); }
        }
    }
}
