/*
 * Vertical list view whose items can be dragged, with a semi-transparent copy of the dragged item
 * following the pointer along Y. A left press on an item arms a mouse-move handler. Once the
 * pointer passes the system drag threshold, BeginDrag runs a blocking drag whose data holds the
 * item's index under "ItemId". A drop on this control hands the sender, the event args and the
 * control to DropCommand through DropCommandParam. Each press also marks, through DragDropHelper,
 * the horizontal list view most recently stored by that class.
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
    public class SpeakerSourcesDragAndDropListView : ListView
    {
        public static readonly DependencyProperty DropCommandProperty = DependencyProperty.Register(
            "DropCommand", typeof(ICommand), typeof(SpeakerSourcesDragAndDropListView));

        public static readonly DependencyProperty DropCommandParamProperty = DependencyProperty.Register(
            "DropCommandParam", typeof(ParameterWrapper), typeof(SpeakerSourcesDragAndDropListView));

        public SpeakerSourcesDragAndDropListView()
        {
            DragEnter += ListViewDragEnter;
            PreviewMouseLeftButtonDown += ListViewMouseLeftButtonDown;
            Drop += ListViewDrop;
        }

        private void ListViewDrop(object sender, DragEventArgs e)
        {
            // Only an actual drop reaches DropCommand here, not a plain button release.
            _listView = sender as ListView;
            PreviewMouseMove -= ListViewPreviewMouseMove;
            DropCommandParam = new ParameterWrapper(sender, e, this);
            // DropCommand is executed without a null check, so it has to be bound.
            DropCommand.Execute(DropCommandParam);
        }

        private void ListViewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Set on every left press, hit or miss, on the instance the horizontal view last
            // stored; that static reference is null until one has been constructed.
            DragDropHelper.SetIsDropTarget(SpeakerSourcesDragAndDropHorizontalListView.Instance, true);
            var listView = sender as ListView;
            if (listView != null)
            {
                var point = e.GetPosition(listView);
                // Hit-tests at the press point and climbs to the list view; only a ListViewItem on
                // that path arms the drag.
                var uiElement = listView.InputHitTest(point) as UIElement;

                if (uiElement != null)
                {
                    while (uiElement != listView)
                    {
                        var listViewItem = uiElement as ListViewItem;
                        if (listViewItem != null)
                        {
                            _startPoint = e.GetPosition(null);
                            // Removing before adding keeps at most one subscription, however many
                            // presses happen without a drag.
                            PreviewMouseMove -= ListViewPreviewMouseMove;
                            PreviewMouseMove += ListViewPreviewMouseMove;
                            return;
                        }

                        uiElement = VisualTreeHelper.GetParent(uiElement) as UIElement;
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
        double _listViewHieght;

        private void BeginDrag(MouseEventArgs e)
        {
            // Resolved from the element under the pointer at move time, not from the pressed
            // element.
            _listView = FindAnchestor<ListView>((DependencyObject)e.OriginalSource);

            var listViewItem = FindAnchestor<ListViewItem>((DependencyObject) e.OriginalSource);
            if (listViewItem == null)
            {
                return;   
            }
            // Holds the dragged item's height, which drives the vertical adorner offset.
            _listViewHieght = listViewItem.ActualHeight;
            var itemIndex = _listView.Items.IndexOf(listViewItem);

            InitialiseAdorner(listViewItem);

            _listView.PreviewDragOver += ListViewDragOver;
            _listView.DragLeave += ListViewDragLeave;
            _listView.DragEnter += ListViewDragEnter;

            var data = new DataObject("ItemId", itemIndex);
            // Offers every drop effect rather than Move only. DoDragDrop blocks until the drag
            // ends, so the three handlers above live just for this drag.
            DragDrop.DoDragDrop(_listView, data, DragDropEffects.All);

            _listView.PreviewDragOver -= ListViewDragOver;
            _listView.DragLeave -= ListViewDragLeave;
            _listView.DragEnter -= ListViewDragEnter;

            // Cleanup, including disarming the move handler, happens only if the adorner layer is
            // still found.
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
            // Refuses data without an "ItemId" entry, and events whose source is the list view
            // itself.
            if (!e.Data.GetDataPresent("ItemId") || sender == e.Source)
            {
                e.Effects = DragDropEffects.None;
            }
        }

        private void InitialiseAdorner(ListViewItem listViewItem)
        {
            // A live image of the item at 0.8 opacity; unlike the horizontal view, no starting
            // offset is applied.
            var brush = new VisualBrush(listViewItem);
            _adorner = new DragAdorner(listViewItem, listViewItem.RenderSize, brush);
            _adorner.Opacity = 0.8;
            _layer = AdornerLayer.GetAdornerLayer(listViewItem);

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
            // The drag counts as out of scope only once the pointer has left the list view's
            // content bounds.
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
                // Example: pointer at Y 250, selected index 1 and item height 64 give 250 - 2 * 64
                // = 122, while X stays pinned at 0. With nothing selected the factor is 0 and the
                // raw pointer Y is used.
                _adorner.OffsetLeft = 0;
                _adorner.OffsetTop = args.GetPosition(_listView).Y - (listView.SelectedIndex + 1) * _listViewHieght;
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
