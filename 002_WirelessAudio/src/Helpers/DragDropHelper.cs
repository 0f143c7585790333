/*
 * Provides drag and drop through attached properties. Setting IsListDragSource, IsDragSource or
 * IsDropTarget hooks an element's events to one shared instance. Pressing on a source starts
 * DoDragDrop with the source's DataContext as the data. The target handlers look up commands by
 * name on the target's DataContext and run them with the hovered ListBox index or with the dragged
 * data. The source, target, adorner and last index are stored in fields of that single instance,
 * so only one drag is tracked at a time, and a drop clears the source and the target.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using WirelessAudio.DMS.ViewModels;
using WirelessAudio.Logging;
using System.ComponentModel;

namespace WirelessAudio.Helpers
{
	public class DragDropHelper
	{
		/// <summary>
		/// Created on first read. Every change callback subscribes handlers of this one object.
		/// </summary>
		public static DragDropHelper Instance
		{
			get
			{
				return _instance ?? (_instance = new DragDropHelper());
			}
		}

		/// <summary>
		/// When true, turning IsDropTarget off leaves the element's AllowDrop unchanged. The flag
		/// is static, so it affects every element.
		/// </summary>
		private static bool spkreset = false;
		private static DragDropHelper _instance = null;
		private object _dragData;
		private DragAdorner _dragAdorner;

		private readonly DataFormat _format = DataFormats.GetDataFormat("DragDrop");

		private FrameworkElement _sourceControl;
		private FrameworkElement _targetControl;
		/// <summary>
		/// The press point relative to the source. DragOver subtracts it to offset the adorner.
		/// </summary>
		private Point _initialMousePosition;

		//Drag-n-Drop AutoScroll
		private int _index;

		public DragDropHelper()
		{
		}

		/// <summary>
		/// The field is set to null after Destroy, so repeated calls do nothing.
		/// </summary>
		private void removeDragAdorner()
		{
			if (_dragAdorner != null)
			{
				_dragAdorner.Destroy();
				_dragAdorner = null;
			}
		}

		/// <summary>
		/// Has no change callback, so setting it only stores the value.
		/// </summary>
		public static readonly DependencyProperty IsPreviewSourceProperty =
			DependencyProperty.RegisterAttached
			(
				"IsPreviewSource",
				typeof(bool),
				typeof(DragDropHelper),
				new UIPropertyMetadata(false)
			);

		public static void SetIsPreviewSource(DependencyObject obj, bool value)
		{
			obj.SetValue(IsPreviewSourceProperty, value);
		}

		public static bool GetIsPreviewSource(DependencyObject obj)
		{
			return (bool)obj.GetValue(IsPreviewSourceProperty);
		}

		public static readonly DependencyProperty IsListDragSourceProperty =
			DependencyProperty.RegisterAttached
			(
				"IsListDragSource",
				typeof(bool),
				typeof(DragDropHelper),
				new UIPropertyMetadata(false, IsListDragSourceChanged)
			);

		public static void SetIsListDragSource(DependencyObject obj, bool value)
		{
			obj.SetValue(IsListDragSourceProperty, value);
		}

		public static bool GetIsListDragSource(DependencyObject obj)
		{
			return (bool)obj.GetValue(IsListDragSourceProperty);
		}

		/// <summary>
		/// The callback only fires when the value actually changes, so setting true twice does not
		/// subscribe twice. Both handlers go on MouseLeftButtonDown and run in order on the same
		/// press. The first blocks inside DoDragDrop until the drag ends, and the second then
		/// removes the adorner.
		/// </summary>
		private static void IsListDragSourceChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			UIElement dragSource = obj as UIElement;

			if (dragSource != null)
			{
				if (Object.Equals(e.NewValue, true))
				{
					dragSource.MouseLeftButtonDown += Instance.onListPreviewMouseLeftButtonDown;

					dragSource.MouseLeftButtonDown += Instance.onListPreviewMouseLeftButtonUp;
				}
				else
				{
					dragSource.MouseLeftButtonDown -= Instance.onListPreviewMouseLeftButtonDown;

					dragSource.MouseLeftButtonDown -= Instance.onListPreviewMouseLeftButtonUp;
				}
			}
		}

		public static readonly DependencyProperty IsDragSourceProperty = DependencyProperty.RegisterAttached
			(
				"IsDragSource",
				typeof(bool),
				typeof(DragDropHelper),
				new UIPropertyMetadata(false, IsDragSourceChanged)
			);

		public static void SetIsDragSource(DependencyObject obj, bool value)
		{
			obj.SetValue(IsDragSourceProperty, value);
		}

		public static bool GetIsDragSource(DependencyObject obj)
		{
			return (bool)obj.GetValue(IsDragSourceProperty);
		}

		/// <summary>
		/// Hooks only the press handler, so these sources get no adorner.
		/// </summary>
		private static void IsDragSourceChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			UIElement dragSource = obj as UIElement;

			if (dragSource != null)
			{
				if (Object.Equals(e.NewValue, true))
				{
					dragSource.MouseLeftButtonDown += Instance.onPreviewMouseLeftButtonDown;
				}
				else
				{
					dragSource.MouseLeftButtonDown -= Instance.onPreviewMouseLeftButtonDown;
				}
			}
		}

		public static readonly DependencyProperty IsDropTargetProperty =
			DependencyProperty.RegisterAttached
			(
				"IsDropTarget",
				typeof(bool),
				typeof(DragDropHelper),
				new UIPropertyMetadata(false, IsDropTargetChanged)
			);

		public static void SetIsDropTargetSpeaker(bool value)
		{
			spkreset = value;
		}

		public static void SetIsDropTarget(DependencyObject obj, bool value)
		{
			obj.SetValue(IsDropTargetProperty, value);
		}

		public static bool GetIsDropTarget(DependencyObject obj)
		{
			return (bool)obj.GetValue(IsDropTargetProperty);
		}

		/// <summary>
		/// Setting true enables AllowDrop and hooks DragEnter plus the preview over, leave and drop
		/// events. Setting false unhooks them all.
		/// </summary>
		private static void IsDropTargetChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			UIElement dropTarget = obj as UIElement;
			if (dropTarget != null)
			{
				if (Object.Equals(e.NewValue, true))
				{
					dropTarget.AllowDrop = true;
					dropTarget.DragEnter += Instance.onPreviewDragEnter;
					dropTarget.PreviewDragOver += Instance.onPreviewDragOver;
					dropTarget.PreviewDragLeave += Instance.onPreviewDragLeave;
					dropTarget.PreviewDrop += Instance.onPreviewDrop;
				}
				else
				{
					if (spkreset == false)
					{
						dropTarget.AllowDrop = false;
					}
					dropTarget.DragEnter -= Instance.onPreviewDragEnter;
					dropTarget.PreviewDragOver -= Instance.onPreviewDragOver;
					dropTarget.PreviewDragLeave -= Instance.onPreviewDragLeave;
					dropTarget.PreviewDrop -= Instance.onPreviewDrop;
				}
			}
		}

		// Handlers
		private void onListPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// A sender that is not a FrameworkElement leaves _sourceControl null and starts
			// nothing.
			_sourceControl = sender as FrameworkElement;

			if (_sourceControl != null)
			{
				_sourceControl.CaptureMouse();           // 避免没有绑定到 item的DataContext 时，mouseUp不会被触发
				_initialMousePosition = e.GetPosition(_sourceControl);
				_sourceControl.AllowDrop = true;
				_dragData = _sourceControl.DataContext;
				removeDragAdorner();
				// The adorner must exist before DoDragDrop, which blocks until the drop or cancel,
				// so that DragOver can move it in the meantime.
				_dragAdorner = new DragAdorner(_sourceControl);
				DragDrop.DoDragDrop(_sourceControl, _dragData, DragDropEffects.Copy);
			}
		}

		private void onListPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (_dragAdorner != null)
			{
				removeDragAdorner();
			}
		}

		private void onPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			_sourceControl = sender as FrameworkElement;

			if (_sourceControl != null)
			{
				_initialMousePosition = e.GetPosition(_sourceControl);
				_sourceControl.AllowDrop = true;
				_dragData = _sourceControl.DataContext;
				removeDragAdorner();

				try
				{
					// Errors raised during the drag are logged, using the inner exception when
					// there is one, instead of being rethrown.
					DragDrop.DoDragDrop(_sourceControl, _dragData, DragDropEffects.Copy);
				}
				catch (Exception ex)
				{
					Logger.GetLogger.Error(ex.InnerException ?? ex);
				}
			}
		}

		private void onPreviewDragEnter(object sender, DragEventArgs e)
		{
			_targetControl = sender as FrameworkElement;
			if (_targetControl != null)
			{
				PropertyDescriptor isDragOverProperty = TypeDescriptor.GetProperties(_targetControl)["IsDragOver"];

				// The index stays -1 when the target is not a ListBox or when no item container
				// lies under the pointer. ContainerFromIndex gives null for items that have not
				// been generated, and those are skipped.
				int index = -1;
				if (_targetControl is ListBox)
				{
					var targetList = _targetControl as ListBox;
					for (var i = 0; i < targetList.Items.Count; i++)
					{
						var item = targetList.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
						// The point is measured relative to the item itself. For example, (10, 5)
						// falls inside an item whose bounds run from 0 to 200 across and 0 to 20
						// down.
						if (item != null && IsMouseOverTarget(item, e.GetPosition(item)))
						{
							index = i;
							// Updated only on a hit, so a miss keeps the value from an earlier
							// enter.
							_index = index;
							break;
						}
					}
				}

				PropertyDescriptor dragEnterCommand = TypeDescriptor.GetProperties(_targetControl.DataContext)["IsDragEnterCommand"];
				if (dragEnterCommand != null)
				{
					dragEnterCommand.SetValue(_targetControl, true);
				}

				if (dragEnterCommand != null && _targetControl != null)
					// fix "null" 显示问题
				{
					var command = dragEnterCommand.GetValue(_targetControl.DataContext) as ICommand;

					// Runs the enter command with the hovered index, or with -1.
					command.Execute(index);

				}

				var draggedData = e.Data.GetData(_format.Name);
			}
			// The event is marked handled even when the sender is not a FrameworkElement.
			e.Handled = true;
		}

		private void onPreviewDragOver(object sender, DragEventArgs e)
		{
			// move drag adorner
			if (_dragAdorner != null && _sourceControl != null)
			{
				Point position = e.GetPosition(_sourceControl);
				// X stays fixed at 4, and Y follows the pointer's vertical offset from the press.
				// A press at y=12 with the pointer now at y=60 places the adorner at 48.
				_dragAdorner.SetPoition(4, position.Y - _initialMousePosition.Y);
			}
			e.Handled = true;
		}

		private void onPreviewDragLeave(object sender, DragEventArgs e)
		{
			if (_targetControl != null)
			{
				PropertyDescriptor isDragOverProperty = TypeDescriptor.GetProperties(_targetControl)["IsDragOver"];
				int index = -1;
				index = _index;

				PropertyDescriptor dragLeaveCommand = TypeDescriptor.GetProperties(_targetControl.DataContext)["IsDragLeaveCommand"];
				if (dragLeaveCommand != null)
				{
					dragLeaveCommand.SetValue(_targetControl, false);
				}

				if (dragLeaveCommand != null && _targetControl != null)
					// fix "null" 显示问题
				{
					var command = dragLeaveCommand.GetValue(_targetControl.DataContext) as ICommand;

					// The leave command receives the index stored by the last enter, not the
					// pointer's current position.
					command.Execute(index);
				}
			}
			e.Handled = true;
		}



		private static bool IsMouseOverTarget(Visual target, Point point)
		{
			return VisualTreeHelper.GetDescendantBounds(target).Contains(point);
		}

		private void onPreviewDrop(object sender, DragEventArgs e)
		{
			if (_targetControl != null)
			{
				PropertyDescriptor isDragOverProperty = TypeDescriptor.GetProperties(_targetControl)["IsDragOver"];
				int index = -1;
				// The index is hit-tested again at the drop point, the same way as on enter.
				if (_targetControl is ListBox)
				{
					var targetList = _targetControl as ListBox;
					for (var i = 0; i < targetList.Items.Count; i++)
					{
						var item = targetList.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
						if (item != null && IsMouseOverTarget(item, e.GetPosition(item)))
						{
							index = i;
							break;
						}
					}
				}

				if (isDragOverProperty != null)
				{
					isDragOverProperty.SetValue(_targetControl, false);
				}
				PropertyDescriptor objectDropCommand = TypeDescriptor.GetProperties(_targetControl.DataContext)["ObjectDropCommand"];
				// A ListBox target's command gets an array holding the index and the dragged
				// DataContext. Any other target gets the DataContext alone.
				if (objectDropCommand != null && _sourceControl != null && _targetControl != null && _targetControl is ListBox)
				{
					var command = objectDropCommand.GetValue(_targetControl.DataContext) as ICommand;
					command.Execute(new object[] { index, _sourceControl.DataContext });
					e.Handled = true;
				}
				else if (objectDropCommand != null && _sourceControl != null && _targetControl != null)
				{
					var command = objectDropCommand.GetValue(_targetControl.DataContext) as ICommand;
					command.Execute(_sourceControl.DataContext);
					e.Handled = true;
				}
			}

			if (_sourceControl != null)
			{
				// Releases the capture taken on press by list sources.
				_sourceControl.ReleaseMouseCapture();
			}

			removeDragAdorner();

			// Clearing both fields makes the next drag start fresh. _index is not reset here.
			_sourceControl = null;
			_targetControl = null;
		}
	}
}
