/*
 * A ListView whose items, expected to be radio stations, can be dragged and dropped, with each
 * drop passed to a bound command. A left press on an item records the start point and the press
 * offset within the list, then hooks a mouse-move handler. Once movement exceeds the system drag
 * distance, the item becomes a translucent adorner and a move drag carries the station's Id under
 * "ItemId". During the drag, the adorner follows the pointer only when the view is grouped, and
 * leaving the list's content bounds sets an out-of-scope flag. On drop, the sender, the event args
 * and this control are wrapped together and passed to DropCommand.
 */
namespace WirelessAudio.Views.UserControls.DragAndDropListView
{
    #region usings

    using WirelessAudio.Helpers;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using MVVM.Behaviors.Helpers;
    #endregion

    public class DragAndDropListView : ListView
    {
        #region Dependency properties

        public static readonly DependencyProperty DropCommandProperty = DependencyProperty.Register("DropCommand", typeof(ICommand), typeof(DragAndDropListView));

        public ICommand DropCommand
        {
            get
            {
                return (ICommand)GetValue(DropCommandProperty);
            }
            set
            {
                SetValue(DropCommandProperty, value);
            }
        }

        public static readonly DependencyProperty DropCommandParamProperty = DependencyProperty.Register("DropCommandParam", typeof(ParameterWrapper), typeof(DragAndDropListView));

        public ParameterWrapper DropCommandParam
        {
            get
            {
                return (ParameterWrapper)GetValue(DropCommandParamProperty);
            }
            set
            {
                SetValue(DropCommandParamProperty, value);
            }
        }

        #endregion Dependency properties

        #region Fields

        private const int _groupHeight = 25;

        /// <summary>
        /// Defining Startpoint.
        /// </summary>
        private Point _startPoint;

 

        /// <summary>
        /// Our adorner for hover operations.
        /// </summary>
        private DragAdorner _adorner;

        /// <summary>
        /// Layer fro Adorner
        /// </summary>
        private AdornerLayer _layer;

        /// <summary>
        /// check for implementing composed event.
        /// </summary>
        private bool _dragIsOutOfScope;

        private ListView _listView;
        private double _listViewHieght;
        private Point x;

        #endregion Fields

        public DragAndDropListView()
        {
            DragEnter += ListViewDragEnter;
            PreviewMouseLeftButtonDown += ListViewMouseLeftButtonDown;
            Drop += ListViewDrop;
        }

        private void ListViewDrop(object sender, DragEventArgs e)
        {
            _listView = sender as ListView;
            PreviewMouseMove -= ListViewPreviewMouseMove;
            // A new wrapper replaces DropCommandParam on each drop, so anything bound to it sees
            // the latest drop. DropCommand must be set, because Execute is called on it directly.
            DropCommandParam = new ParameterWrapper(sender, e, this);
            DropCommand.Execute(DropCommandParam);

        }

        #region Mouse event
        /// <summary>
        /// Defining the start point of drag and drop odd.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListViewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var listView = sender as ListView;
            if (listView == null) return;

            var mouseP = e.GetPosition(listView);

            // Walks up from the element under the pointer. Reaching the list itself first means
            // the press was on empty space or chrome, so no drag is armed. Reaching a ListViewItem
            // first arms the drag.
            var backToBottom = listView.InputHitTest(mouseP) as UIElement;
            // x is the press position relative to the list. ListViewDragOver subtracts it so the
            // adorner keeps the same offset under the pointer.
            x = e.GetPosition((UIElement) sender);
            while (true)
            {
                // ReSharper disable once PossibleUnintendedReferenceComparison
                if (backToBottom == listView) return;
                var lvitem = backToBottom as ListViewItem;
                if (lvitem != null)
                {
                    // The start point is relative to the window (null), the same frame the
                    // mouse-move distance check uses.
                    _startPoint = e.GetPosition(null);
                    PreviewMouseMove -= ListViewPreviewMouseMove;
                    // Removing before adding keeps a single subscription across repeated presses.
                    PreviewMouseMove += ListViewPreviewMouseMove;
                    return;
                }

                backToBottom = VisualTreeHelper.GetParent(backToBottom) as UIElement;
            }
        }

        private void ListViewPreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                var mousepos = e.GetPosition(null);
                var diff = mousepos - _startPoint;
                // Either axis alone is enough. Example: from (40, 10) to (42, 20), the drag starts
                // if 10 exceeds the vertical minimum.
                if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    BeginDrag(e);
                }
            }
        }

        #endregion Mouse event

        #region Drag and drop
        /// <summary>
        /// Implementing all the starting customization to adorner, adorner layer, items etc.
        /// </summary>
        /// <param name="e"></param>
        private void BeginDrag(MouseEventArgs e)
        {
            _listView = FindAnchestor<ListView>((DependencyObject) e.OriginalSource);
            // A move that started outside any ListViewItem finds none, and no drag starts.
            var different = FindAnchestor<ListViewItem>((DependencyObject)e.OriginalSource);
            if (different == null) return;
            _listViewHieght = different.ActualHeight;
            // The item's Content must be an IRadioStation; any other content makes this cast
            // throw.
            int items = ((WirelessAudio.Services.TuneIn.Models.IRadioStation) different.Content).Id;
            InitialiseAdorner(different);
            _listView.PreviewDragOver += ListViewDragOver;
            _listView.DragLeave += ListViewDragLeave;
            _listView.DragEnter += ListViewDragEnter;

            // The station Id is the payload under "ItemId", the format ListViewDragEnter checks
            // for.
            var dragData = new DataObject("ItemId", items);

            // DoDragDrop blocks until the drag ends by drop or cancel, so the lines after it run
            // as cleanup.
            DragDrop.DoDragDrop(_listView, dragData, DragDropEffects.Move);
            _listView.PreviewDragOver -= ListViewDragOver;
            _listView.DragLeave -= ListViewDragLeave;
            _listView.DragEnter -= ListViewDragEnter;
            // If there is no adorner or no adorner layer, cleanup stops here and the mouse-move
            // handler stays hooked.
            if (_adorner == null) return;
            var layer = AdornerLayer.GetAdornerLayer(different);
            if (layer == null) return;
            layer.Remove(_adorner);
            _adorner = null;
            PreviewMouseMove -= ListViewPreviewMouseMove;

        }

        /// <summary>
        /// current drag state.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListViewDragEnter(object sender, DragEventArgs e)
        {
            // The effect becomes None when the data has no "ItemId" entry, or when the event's
            // Source is the same object as the handler's sender.
            if (!e.Data.GetDataPresent("ItemId") || sender == e.Source)
            {
                e.Effects = DragDropEffects.None;
            }
        }

        private void InitialiseAdorner(ListViewItem listViewItem)
        {
            // The adorner paints the item through a VisualBrush at half opacity and is added only
            // when an adorner layer exists.
            var brush = new VisualBrush(listViewItem);
            _adorner = new DragAdorner(listViewItem, listViewItem.RenderSize, brush)
            {
                Opacity = 0.5
            };
            _layer = AdornerLayer.GetAdornerLayer(listViewItem);
            if (_layer != null)
            {
                _layer.Add(_adorner);
            }
        }

        private void ListViewQueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            // The drag is cancelled only once ListViewDragLeave has set _dragIsOutOfScope.
            if (!_dragIsOutOfScope) return;
            e.Action = DragAction.Cancel;
            e.Handled = true;
        }

        private void ListViewDragLeave(object sender, DragEventArgs e)
        {
            // ReSharper disable once PossibleUnintendedReferenceComparison
            if (e.OriginalSource != _listView) return;
            var p = e.GetPosition(_listView);
            var r = VisualTreeHelper.GetContentBounds(_listView);
            // A leave while the pointer is still inside the list's content bounds is not treated
            // as leaving.
            if (r.Contains(p)) return;
            // This is the only place the flag is set, and it is set only to true.
            _dragIsOutOfScope = true;
            e.Handled = true;
        }

        /// <summary>
        /// dragOver for positioning of Adorner.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void ListViewDragOver(object sender, DragEventArgs args)
        {
            var listView = sender as ListView;
            if (listView == null) return;
            if (_adorner == null || listView == null) return;
            _adorner.OffsetLeft = 0.0;
            // The adorner is repositioned only when the view has groups; otherwise its left offset
            // stays 0 and its top offset is not changed. The new offset is the pointer position
            // minus the press offset x. Example: pressed at (30, 12) and now at (30, 112) gives
            // OffsetTop 100 and OffsetLeft 0.
            if (listView.Items.Groups != null)
            {
                var adornerOffSetFromTop = args.GetPosition(_listView).Y - x.Y;
                var adornerOffSetFromLeft = args.GetPosition(_listView).X - x.X;
                _adorner.OffsetTop = adornerOffSetFromTop;
                _adorner.OffsetLeft = adornerOffSetFromLeft;
            }
        }
        #endregion

        #region Ancestor method
        /// <summary>
        /// Finding proper control.
        /// </summary>
        /// <typeparam name="T">Generic method.</typeparam>
        /// <param name="current">Dependency object.</param>
        /// <returns>Our main control on which we are currently trying to drag easy.</returns>
        private static T FindAnchestor<T>(DependencyObject current) where T : DependencyObject
        {
            // Walks up the visual tree starting with current itself and returns the first element
            // of type T, or null once the root has been passed.
            do
            {
                if (current is T)
                {
                    return (T) current;
                }
                current = VisualTreeHelper.GetParent(current);
            } while (current != null);
            return null;
        }
        #endregion
    }
}
