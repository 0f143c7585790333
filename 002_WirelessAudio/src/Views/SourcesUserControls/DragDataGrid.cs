/*
 * A DataGrid that lets the user start a move drag from a row. A left press records the start point
 * and hooks a mouse-move handler. Once the pointer passes the system minimum drag distance, the
 * row under the pointer is shown as a half-transparent adorner and a drag runs. While the drag
 * runs, a preview drag-over handler moves the adorner vertically with the pointer. After
 * DoDragDrop returns, the drag handlers are unhooked and the adorner is removed. A drop also
 * unhooks the mouse-move handler, so a new press is needed before another drag.
 */
namespace WirelessAudio.Views.SourcesUserControls
{
    #region usings

    using System.Windows;
    using System.Windows.Input;
    using System;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Documents;
    using Helpers;
    using MVVM.Behaviors.Helpers;

    #endregion

    public class DragDataGrid : DataGrid
    {
        public static readonly DependencyProperty DropCommandProperty = DependencyProperty.Register("DropCommand", typeof(ICommand), typeof(DragDataGrid));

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

        public static readonly DependencyProperty DropCommandParamProperty = DependencyProperty.Register("DropCommandParam", typeof(ParameterWrapper), typeof(DragDataGrid));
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

        private DataGrid _dataGrid;
        private double _listViewHieght;
        public DragDataGrid()
        {
            DragEnter += ListViewDragEnter;
            PreviewMouseLeftButtonDown += ListViewMouseLeftButtonDown;
            Drop += ListViewDrop;
        }

        /// <summary>
        /// Unhooking here means a fresh left press must re-arm the mouse-move handler before
        /// another drag can begin.
        /// </summary>
        private void ListViewDrop(object sender, DragEventArgs e)
        {
            _dataGrid = sender as DataGrid;
            PreviewMouseMove -= ListViewPreviewMouseMove;
        }

        #region Mouse event
        /// <summary>
        /// Defining the start point of drag and drop odd.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListViewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var dataGrid = sender as DataGrid;
            if (dataGrid == null) return;
            var mouseP = e.GetPosition(dataGrid);
            dataGrid.InputHitTest(mouseP);
            // The start point is taken relative to the window (null), the same frame the
            // mouse-move handler uses for its distance check.
            _startPoint = e.GetPosition(null);
            // Removing before adding keeps a single subscription no matter how many presses happen
            // in a row.
            PreviewMouseMove -= ListViewPreviewMouseMove;
            PreviewMouseMove += ListViewPreviewMouseMove;
        }

        private void ListViewPreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                Point mousepos = e.GetPosition(null);
                Vector diff = mousepos - _startPoint;
                // Either axis alone is enough. Example: a start of (100, 50) and a move to (103,
                // 58) gives diff (3, 8), so the drag starts if 8 exceeds the vertical minimum.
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
            // Both ancestors are searched from the element actually under the pointer. A press
            // outside any row, such as on a column header, finds no DataGridRow and no drag
            // starts.
            _dataGrid = FindAnchestor<DataGrid>((DependencyObject)e.OriginalSource);
            var different = FindAnchestor<DataGridRow>((DependencyObject)e.OriginalSource);
            if (different == null) return;
            // The row height is kept for the vertical adorner offset computed in ListViewDragOver.
            _listViewHieght = different.ActualHeight;
            int items = 1;
            InitialiseAdorner(different);
            _dataGrid.PreviewDragOver += ListViewDragOver;
            _dataGrid.DragLeave += ListViewDragLeave;
            _dataGrid.DragEnter += ListViewDragEnter;

            // The payload stored under the format "ItemId" is the constant 1, not a value read
            // from the row.
            var dragData = new DataObject("ItemId", items);

            // DoDragDrop blocks until the drag ends by drop or cancel, so every line after it runs
            // as cleanup.
            DragDrop.DoDragDrop(_dataGrid, dragData, DragDropEffects.Move);
            _dataGrid.PreviewDragOver -= ListViewDragOver;
            _dataGrid.DragLeave -= ListViewDragLeave;
            _dataGrid.DragEnter -= ListViewDragEnter;
            // If there is no adorner, or no adorner layer is found for the row, cleanup returns
            // here and the mouse-move handler stays hooked.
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
        }

        /// <summary>
        /// The adorner paints the row through a VisualBrush at half opacity, so it mirrors the
        /// row's current look. It is added only when the row has an adorner layer.
        /// </summary>
        private void InitialiseAdorner(DataGridRow dataGridRow)
        {
            var brush = new VisualBrush(dataGridRow);
            _adorner = new DragAdorner(dataGridRow, dataGridRow.RenderSize, brush)
            {
                Opacity = 0.5
            };
            _layer = AdornerLayer.GetAdornerLayer(dataGridRow);
            if (_layer != null)
            {
                _layer.Add(_adorner);
            }
        }

        private void ListViewQueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            // The drag is cancelled only while _dragIsOutOfScope is set; otherwise the drag is
            // left to continue.
            if (!_dragIsOutOfScope) return;
            e.Action = DragAction.Cancel;
            e.Handled = true;
        }

        private void ListViewDragLeave(object sender, DragEventArgs e)
        {
        }

        /// <summary>
        /// dragOver for positioning of Adorner.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void ListViewDragOver(object sender, DragEventArgs args)
        {
            var dataGrid = sender as DataGrid;
            if (dataGrid == null) return;
            if (_adorner == null || dataGrid == null) return;
            _adorner.OffsetLeft = 0.0;

            // The top offset is the pointer's Y within the grid minus the height of all rows up to
            // and including the selected one. Example: rows 20 high, SelectedIndex 2 and the
            // pointer at Y 90 give 90 - 3*20 = 30. With no selection (SelectedIndex -1), nothing
            // is subtracted.
            _adorner.OffsetTop = args.GetPosition(_dataGrid).Y-((dataGrid.SelectedIndex+1) * _listViewHieght);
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
                    return (T)current;
                }
                current = VisualTreeHelper.GetParent(current);
            } while (current != null);
            return null;
        }
        #endregion
    }
}
